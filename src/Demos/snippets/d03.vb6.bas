Option Explicit

' Modern Controls - VB6 Form1 with an ADO recordset rsCustomer
Private Sub cmdSave_Click()
    LiteView2Ctrl1.FireJsEvent "saveNotes", "{}"   ' the page answers with lv.send "notes"
End Sub

Private Sub LiteView2Ctrl1_WebMessageReceived(ByVal EventName As String, ByVal Payload As Object)
    Select Case EventName
        Case "notes": rsCustomer!Notes = Payload("html"): rsCustomer.Update
        Case "region": rsDeliveries.Filter = "Country = '" & Payload("country") & "'"
        Case "moveDelivery": cn.Execute "UPDATE Orders SET Delivery = '" & Payload("date") & "' WHERE OrderID = " & Payload("id")
        Case "search": LiteView2Ctrl1.RunJavascript "showResults(" & SearchJson(Payload("text")) & ")"
    End Select
End Sub

Private Sub cboCustomer_Click()
    LiteView2Ctrl1.SetHtml "notes", rsCustomer!Notes & ""
End Sub

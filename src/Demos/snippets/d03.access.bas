Option Explicit

' Modern Controls - Access form module (frmCustomerNotes); Notes is a Memo field
Private Sub cboCustomer_AfterUpdate()
    LiteView2Ctrl1.SetHtml "notes", Nz(Me.Notes, "")
End Sub

Private Sub cmdSave_Click()
    LiteView2Ctrl1.FireJsEvent "saveNotes", "{}"   ' the page answers with lv.send "notes"
End Sub

Private Sub LiteView2Ctrl1_WebMessageReceived(ByVal EventName As String, ByVal Payload As Object)
    Select Case EventName
        Case "notes": Me.Notes = Payload("html"): Me.Dirty = False
        Case "region": Me.subDeliveries.Form.Filter = "Country = '" & Payload("country") & "'"
        Case "moveDelivery": CurrentDb.Execute "UPDATE Orders SET Delivery = #" & Payload("date") & "# WHERE OrderID = " & Payload("id")
        Case "search": LiteView2Ctrl1.RunJavascript "showResults(" & SearchJson(Payload("text")) & ")"
    End Select
End Sub

Option Explicit

' Modern Controls - Excel UserForm1 module; notes go to column H of sheet Customers
Private Sub cmdSave_Click()
    LiteView2Ctrl1.FireJsEvent "saveNotes", "{}"   ' the page answers with lv.send "notes"
End Sub

Private Sub LiteView2Ctrl1_WebMessageReceived(ByVal EventName As String, ByVal Payload As Object)
    Select Case EventName
        Case "notes": Sheets("Customers").Range("H" & CurrentRow).Value = Payload("html")
        Case "region": Sheets("Deliveries").Range("A1").AutoFilter 4, Payload("country")
        Case "moveDelivery": Sheets("Deliveries").Columns(1).Find(Payload("id")).Offset(0, 2).Value = CDate(Payload("date"))
        Case "search": LiteView2Ctrl1.RunJavascript "showResults(" & SearchJson(Payload("text")) & ")"
    End Select
End Sub

Private Sub cboCustomer_Change()
    LiteView2Ctrl1.SetHtml "notes", Sheets("Customers").Range("H" & CurrentRow).Value
End Sub

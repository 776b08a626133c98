Option Explicit

' Order Approvals - VB6 Form1 with a DataGrid bound to Adodc1
Private Sub LiteView2Ctrl1_WebMessageReceived(ByVal EventName As String, ByVal Payload As Object)
    With Adodc1.Recordset
        .Find "OrderID = " & Payload("id"), , adSearchForward, 1
        If .EOF Then Exit Sub
        If EventName = "approve" Then !Status = "Approved": !Due = CDate(Payload("due"))
        If EventName = "reject" Then !Status = "Rejected"
        .Update
        LiteView2Ctrl1.FireJsEvent "orderUpdated", RecordJson(Adodc1.Recordset)
    End With
End Sub

Private Sub DataGrid1_AfterColUpdate(ByVal ColIndex As Integer)
    LiteView2Ctrl1.FireJsEvent "orderUpdated", RecordJson(Adodc1.Recordset)
End Sub

Option Explicit

' Order Approvals - Access form module (tblOrders datasheet)
Private Sub LiteView2Ctrl1_WebViewReady()
    LiteView2Ctrl1.PushRecordset "renderInbox", CurrentDb.OpenRecordset("qryPendingOrders")
End Sub

Private Sub LiteView2Ctrl1_WebMessageReceived(ByVal EventName As String, ByVal Payload As Object)
    Dim sql As String
    If EventName = "approve" Then sql = "Status = 'Approved', Due = #" & Payload("due") & "#"
    If EventName = "reject" Then sql = "Status = 'Rejected', Reason = '" & Payload("reason") & "'"
    If sql = "" Then Exit Sub
    CurrentDb.Execute "UPDATE Orders SET " & sql & " WHERE OrderID = " & Payload("id")
    Me.Requery
    LiteView2Ctrl1.FireJsEvent "orderUpdated", OrderJson(Payload("id"))
End Sub

Private Sub Status_AfterUpdate()
    LiteView2Ctrl1.FireJsEvent "orderUpdated", OrderJson(Me.OrderID)
End Sub

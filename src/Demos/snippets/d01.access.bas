Option Explicit

' Customer 360 - Access form module (frmCustomer360)
Private Sub PushOrders()
    Dim rs As DAO.Recordset
    Set rs = CurrentDb.OpenRecordset("SELECT * FROM qryOrders WHERE " & Me.Filter)
    LiteView2Ctrl1.PushRecordset "renderOrders", rs
End Sub

Private Sub lstCustomers_AfterUpdate()
    Me.Filter = "CustomerID = " & Me.lstCustomers: PushOrders
End Sub

Private Sub LiteView2Ctrl1_WebViewReady()
    Me.Filter = "1 = 1": PushOrders
End Sub

Private Sub LiteView2Ctrl1_WebMessageReceived(ByVal EventName As String, ByVal Payload As Object)
    If EventName = "drill" Then Me.Filter = "Country = '" & Payload("country") & "'": PushOrders
    If EventName = "openCustomer" Then Me.lstCustomers = Payload("id"): lstCustomers_AfterUpdate
End Sub

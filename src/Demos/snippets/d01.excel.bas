Option Explicit

' Customer 360 - Excel UserForm1 module; the customers sit on sheet Customers
Private Sub PushOrders(ByVal Where As String)
    Dim rs As Object
    Set rs = OrdersFromSheet(Sheets("Orders").Range("A1").CurrentRegion, Where)
    LiteView2Ctrl1.PushRecordset "renderOrders", rs
End Sub

Private Sub lstCustomers_Click()
    PushOrders "CustomerID = " & lstCustomers.Value
End Sub

Private Sub LiteView2Ctrl1_WebViewReady()
    PushOrders "1 = 1"
End Sub

Private Sub LiteView2Ctrl1_WebMessageReceived(ByVal EventName As String, ByVal Payload As Object)
    If EventName = "drill" Then Sheets("Customers").Range("H1").Value = Payload("country"): PushOrders "Country = '" & Payload("country") & "'"
    If EventName = "openCustomer" Then lstCustomers.Value = Payload("id")
End Sub

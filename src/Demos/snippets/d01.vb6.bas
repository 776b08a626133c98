Option Explicit

' Customer 360 - VB6 Form1 with an ADO connection cn
Private Sub PushOrders(ByVal Where As String)
    Dim rs As New ADODB.Recordset
    rs.Open "SELECT * FROM Orders WHERE " & Where, cn, adOpenStatic
    LiteView2Ctrl1.PushRecordset "renderOrders", rs
End Sub

Private Sub lstCustomers_Click()
    PushOrders "CustomerID = " & lstCustomers.ItemData(lstCustomers.ListIndex)
End Sub

Private Sub LiteView2Ctrl1_WebViewReady()
    PushOrders "1 = 1"
End Sub

Private Sub LiteView2Ctrl1_WebMessageReceived(ByVal EventName As String, ByVal Payload As Object)
    If EventName = "drill" Then PushOrders "Country = '" & Payload("country") & "'"
    If EventName = "openCustomer" Then PushOrders "CustomerID = " & Payload("id")
End Sub

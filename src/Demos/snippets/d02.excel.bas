Option Explicit

' Order Approvals - Excel UserForm1 module; the orders are a table on sheet Orders
Private Sub LiteView2Ctrl1_WebMessageReceived(ByVal EventName As String, ByVal Payload As Object)
    Dim r As Range
    Set r = Sheets("Orders").Columns(1).Find(Payload("id"), LookAt:=xlWhole)
    If r Is Nothing Then Exit Sub
    If EventName = "approve" Then r.Offset(0, 3).Value = "Approved": r.Offset(0, 5).Value = CDate(Payload("due"))
    If EventName = "reject" Then r.Offset(0, 3).Value = "Rejected"
    LiteView2Ctrl1.FireJsEvent "orderUpdated", RowJson(r.EntireRow)
End Sub

Private Sub Worksheet_StatusChanged(ByVal Target As Range)    ' called from the sheet's Change event
    LiteView2Ctrl1.FireJsEvent "orderUpdated", RowJson(Target.EntireRow)
End Sub

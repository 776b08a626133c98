Option Explicit

' Invoice -> PDF - VB6 Form1 with an ADO connection cn
Private Sub lstOrders_Click()
    LiteView2Ctrl1.PushRecordset "renderInvoice", cn.Execute("SELECT * FROM InvoiceLines WHERE OrderID = " & lstOrders.ItemData(lstOrders.ListIndex))
End Sub

Private Sub cmdSavePdf_Click()
    LiteView2Ctrl1.PrintToPdfWithSettings App.Path & "\invoice-" & lstOrders.ItemData(lstOrders.ListIndex) & ".pdf", "portrait", "normal"
End Sub

Private Sub LiteView2Ctrl1_PrintToPdfCompleted(ByVal Path As String, ByVal Success As Boolean)
    If Success Then LiteView2Ctrl2.Navigate Path    ' the second control shows the PDF
End Sub

Private Sub cmdCapture_Click()
    LiteView2Ctrl1.CaptureScreenshot App.Path & "\capture.png"
End Sub

Private Sub LiteView2Ctrl1_CaptureScreenshotCompleted(ByVal Path As String, ByVal Success As Boolean)
    If Success Then picCapture.Picture = LoadPicture(Path)
End Sub

Private Sub cmdPrint_Click()
    LiteView2Ctrl1.ShowPrintDialog
End Sub

Private Sub LiteView2Ctrl1_WebMessageReceived(ByVal EventName As String, ByVal Payload As Object)
    If EventName = "rendered" Then lblStatus.Caption = "Invoice " & Payload("invoiceNo")
End Sub

Option Explicit

' Invoice -> PDF - Access form module (frmInvoices)
Private Sub lstOrders_AfterUpdate()
    LiteView2Ctrl1.PushRecordset "renderInvoice", CurrentDb.OpenRecordset("SELECT * FROM qryInvoiceLines WHERE OrderID = " & Me.lstOrders)
End Sub

Private Sub cmdSavePdf_Click()
    LiteView2Ctrl1.PrintToPdfWithSettings CurrentProject.Path & "\invoice-" & Me.lstOrders & ".pdf", "portrait", "normal"
End Sub

Private Sub LiteView2Ctrl1_PrintToPdfCompleted(ByVal Path As String, ByVal Success As Boolean)
    If Success Then LiteView2Ctrl2.Navigate Path    ' the second control shows the PDF
End Sub

Private Sub cmdCapture_Click()
    LiteView2Ctrl1.CaptureScreenshot CurrentProject.Path & "\capture.png"
End Sub

Private Sub LiteView2Ctrl1_CaptureScreenshotCompleted(ByVal Path As String, ByVal Success As Boolean)
    If Success Then Me.imgCapture.Picture = Path
End Sub

Private Sub cmdPrint_Click()
    LiteView2Ctrl1.ShowPrintDialog
End Sub

Private Sub LiteView2Ctrl1_WebMessageReceived(ByVal EventName As String, ByVal Payload As Object)
    If EventName = "rendered" Then Me.lblStatus.Caption = "Invoice " & Payload("invoiceNo")
End Sub

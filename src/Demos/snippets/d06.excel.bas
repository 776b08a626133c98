Option Explicit

' Invoice -> PDF - Excel UserForm1 module; invoice lines on sheet Lines
Private Sub lstOrders_Click()
    LiteView2Ctrl1.PushRecordset "renderInvoice", LinesFromSheet(Sheets("Lines").Range("A1").CurrentRegion, lstOrders.Value)
End Sub

Private Sub cmdSavePdf_Click()
    LiteView2Ctrl1.PrintToPdfWithSettings ThisWorkbook.Path & "\invoice-" & lstOrders.Value & ".pdf", "portrait", "normal"
End Sub

Private Sub LiteView2Ctrl1_PrintToPdfCompleted(ByVal Path As String, ByVal Success As Boolean)
    If Success Then LiteView2Ctrl2.Navigate Path    ' the second control shows the PDF
End Sub

Private Sub cmdCapture_Click()
    LiteView2Ctrl1.CaptureScreenshot ThisWorkbook.Path & "\capture.png"
End Sub

Private Sub LiteView2Ctrl1_CaptureScreenshotCompleted(ByVal Path As String, ByVal Success As Boolean)
    If Success Then imgCapture.Picture = LoadPicture(Path)
End Sub

Private Sub cmdPrint_Click()
    LiteView2Ctrl1.ShowPrintDialog
End Sub

Private Sub LiteView2Ctrl1_WebMessageReceived(ByVal EventName As String, ByVal Payload As Object)
    If EventName = "rendered" Then Sheets("Invoices").Range("A1").Value = Payload("invoiceNo")
End Sub

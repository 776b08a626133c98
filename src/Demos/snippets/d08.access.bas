Option Explicit

' Downloads - Access form module (frmInbox)
Private Sub LiteView2Ctrl1_DownloadStarting(ByVal SuggestedFileName As String, ByVal MimeType As String, ResultFilePath As String, Cancel As Boolean)
    ' SuggestedFileName is "download" for every file in this build: the host names it
    ResultFilePath = CurrentProject.Path & "\inbox\" & FileNameFor(MimeType)
End Sub

Private Sub LiteView2Ctrl1_DownloadCompleted(ByVal Path As String, ByVal Success As Boolean)
    If Not Success Or LCase$(Right$(Path, 4)) <> ".csv" Then Exit Sub
    DoCmd.TransferText acImportDelim, , "tblImported", Path, True
End Sub

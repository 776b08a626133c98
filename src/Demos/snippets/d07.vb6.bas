Option Explicit

' Attachments - VB6 Form1
Private Sub Form_Load()
    LiteView2Ctrl1.SetLocalContentRoot App.Path & "\attachments"
    LiteView2Ctrl1.HiddenPdfToolbarItems = 1 Or 4      ' Save and Save As
End Sub

Private Sub lstAttachments_Click()
    LiteView2Ctrl1.NavigateToLocalFile lstAttachments.Text
End Sub

Private Sub LiteView2Ctrl1_NavigationCompleted(ByVal Success As Boolean)
    If Success Then lblShowing.Caption = "Showing: " & lstAttachments.Text
End Sub

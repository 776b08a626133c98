Option Explicit

' Attachments - Access form module (frmProduct)
Private Sub Form_Load()
    LiteView2Ctrl1.SetLocalContentRoot CurrentProject.Path & "\attachments"
    LiteView2Ctrl1.HiddenPdfToolbarItems = 1 Or 4      ' Save and Save As
End Sub

Private Sub lstAttachments_AfterUpdate()
    LiteView2Ctrl1.NavigateToLocalFile Me.lstAttachments.Column(1)
End Sub

Private Sub LiteView2Ctrl1_NavigationCompleted(ByVal Success As Boolean)
    If Success Then Me.lblShowing.Caption = "Showing: " & Me.lstAttachments
End Sub

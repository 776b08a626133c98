Option Explicit

' Attachments - Excel UserForm1 module; file names in column C of sheet Products
Private Sub UserForm_Initialize()
    LiteView2Ctrl1.SetLocalContentRoot ThisWorkbook.Path & "\attachments"
    LiteView2Ctrl1.HiddenPdfToolbarItems = 1 Or 4      ' Save and Save As
End Sub

Private Sub lstAttachments_Click()
    LiteView2Ctrl1.NavigateToLocalFile Sheets("Products").Range("C" & lstAttachments.ListIndex + 2).Value
End Sub

Private Sub LiteView2Ctrl1_NavigationCompleted(ByVal Success As Boolean)
    If Success Then Sheets("Products").Range("E1").Value = "Showing: " & lstAttachments.Value
End Sub

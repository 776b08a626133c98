Option Explicit

' Navigation Policy - VB6 Form1
Private Sub LiteView2Ctrl1_NavigationStarting(ByVal Uri As String, Cancel As Boolean)
    If Left$(Uri, 20) = "https://lv2.example/" Then Exit Sub
    If Left$(Uri, 33) = "https://portal.northgate.example/" And chkAllowPartner.Value = vbChecked Then Exit Sub
    Cancel = True
    lblDecision.Caption = "Blocked by company policy: " & Uri
End Sub

Private Sub LiteView2Ctrl1_NewWindowRequested(ByVal Uri As String, Cancel As Boolean)
    Cancel = True                                   ' the host decides where pop-ups land
    Dim f As New frmPopup: f.Show: f.LiteView2Ctrl1.Navigate Uri
End Sub

Private Sub LiteView2Ctrl1_WebResourceRequested(ByVal Uri As String, Cancel As Boolean)
    If InStr(Uri, "tracker.example") > 0 Then Cancel = True
    lblTrackers.Caption = "Blocked: " & LiteView2Ctrl1.BlockedRequestCount
End Sub

Private Sub LiteView2Ctrl1_SourceChanged(ByVal Uri As String)
    txtAddress.Text = Uri
End Sub

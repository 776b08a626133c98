Option Explicit

' Navigation Policy - Access form module (frmIntranet)
Private Sub LiteView2Ctrl1_NavigationStarting(ByVal Uri As String, Cancel As Boolean)
    If Left$(Uri, 20) = "https://lv2.example/" Then Exit Sub
    If Left$(Uri, 33) = "https://portal.northgate.example/" And Me.chkAllowPartner Then Exit Sub
    Cancel = True
    Me.lblDecision.Caption = "Blocked by company policy: " & Uri
End Sub

Private Sub LiteView2Ctrl1_NewWindowRequested(ByVal Uri As String, Cancel As Boolean)
    Cancel = True                                   ' the host decides where pop-ups land
    DoCmd.OpenForm "frmPopup", OpenArgs:=Uri       ' a new host tab
End Sub

Private Sub LiteView2Ctrl1_WebResourceRequested(ByVal Uri As String, Cancel As Boolean)
    If InStr(Uri, "tracker.example") > 0 Then Cancel = True
    Me.lblTrackers.Caption = "Blocked: " & LiteView2Ctrl1.BlockedRequestCount
End Sub

Private Sub LiteView2Ctrl1_SourceChanged(ByVal Uri As String)
    Me.txtAddress = Uri
End Sub

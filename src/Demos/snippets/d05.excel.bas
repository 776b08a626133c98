Option Explicit

' Navigation Policy - Excel UserForm1 module; the log goes to sheet Policy
Private Sub LiteView2Ctrl1_NavigationStarting(ByVal Uri As String, Cancel As Boolean)
    If Left$(Uri, 20) = "https://lv2.example/" Then Exit Sub
    If Left$(Uri, 33) = "https://portal.northgate.example/" And chkAllowPartner.Value Then Exit Sub
    Cancel = True
    Sheets("Policy").Range("A" & Rows.Count).End(xlUp).Offset(1).Value = "Blocked by company policy: " & Uri
End Sub

Private Sub LiteView2Ctrl1_NewWindowRequested(ByVal Uri As String, Cancel As Boolean)
    Cancel = True                                   ' the host decides where pop-ups land
    Dim f As New UserForm2: f.Show vbModeless: f.LiteView2Ctrl1.Navigate Uri
End Sub

Private Sub LiteView2Ctrl1_WebResourceRequested(ByVal Uri As String, Cancel As Boolean)
    If InStr(Uri, "tracker.example") > 0 Then Cancel = True
    Sheets("Policy").Range("E1").Value = LiteView2Ctrl1.BlockedRequestCount
End Sub

Private Sub LiteView2Ctrl1_SourceChanged(ByVal Uri As String)
    Sheets("Policy").Range("B1").Value = Uri
End Sub

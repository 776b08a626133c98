Option Explicit

' Local Web App - VB6 Form1
Private Sub Form_Load()
    ' the web folder next to the exe is served as https://lv2.example/
    LiteView2Ctrl1.SetLocalContentRoot App.Path & "\web"
    LiteView2Ctrl1.Navigate "https://lv2.example/index.html"
End Sub

Private Sub LiteView2Ctrl1_WebViewReady()
    lblStatus.Caption = "Local app loaded: no web server, no network"
End Sub

Private Sub cmdDark_Click()
    LiteView2Ctrl1.PostWebMessageAsJson "{""theme"":""dark""}"
End Sub

Private Sub cmdLight_Click()
    LiteView2Ctrl1.PostWebMessageAsJson "{""theme"":""light""}"
End Sub

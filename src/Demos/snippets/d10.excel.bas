Option Explicit

' Local Web App - Excel UserForm1 module
Private Sub UserForm_Initialize()
    ' the web folder next to the workbook is served as https://lv2.example/
    LiteView2Ctrl1.SetLocalContentRoot ThisWorkbook.Path & "\web"
    LiteView2Ctrl1.Navigate "https://lv2.example/index.html"
End Sub

Private Sub LiteView2Ctrl1_WebViewReady()
    Sheets("App").Range("A1").Value = "Local app loaded: no web server, no network"
End Sub

Private Sub cmdDark_Click()
    LiteView2Ctrl1.PostWebMessageAsJson "{""theme"":""dark""}"
End Sub

Private Sub cmdLight_Click()
    LiteView2Ctrl1.PostWebMessageAsJson "{""theme"":""light""}"
End Sub

Option Explicit

' Profiles & Guest - VB6 Form1
Private pool As New LiteView2Pool

Private Sub Form_Load()
    pool.CreateWithProfile LiteView2Ctrl1, "Sales"
    pool.CreateWithProfile LiteView2Ctrl2, "Admin"
    pool.CreateWithProfile LiteView2Ctrl3, "", True     ' InPrivate: the guest forgets
End Sub

Private Sub cmdSignInSales_Click()
    LiteView2Ctrl1.SetCookie "session", SessionFor("Sam Sales"), "lv2.example"
    lblSales.Caption = LiteView2Ctrl1.GetCookies("https://lv2.example/")
End Sub

Private Sub cmdClearAdmin_Click()
    LiteView2Ctrl2.ClearCookies
End Sub

Private Sub LiteView2Ctrl3_WebMessageReceived(ByVal EventName As String, ByVal Payload As Object)
    If EventName = "signin" Then LiteView2Ctrl3.SetCookie "session", SessionFor(Payload("user")), "lv2.example"
    lblGuest.Caption = LiteView2Ctrl3.GetCookies("https://lv2.example/")
End Sub

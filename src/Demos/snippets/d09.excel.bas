Option Explicit

' Profiles & Guest - Excel UserForm1 module; cookies are logged on sheet Sessions
Private pool As New LiteView2Pool

Private Sub UserForm_Initialize()
    pool.CreateWithProfile LiteView2Ctrl1, "Sales"
    pool.CreateWithProfile LiteView2Ctrl2, "Admin"
    pool.CreateWithProfile LiteView2Ctrl3, "", True     ' InPrivate: the guest forgets
End Sub

Private Sub cmdSignInSales_Click()
    LiteView2Ctrl1.SetCookie "session", SessionFor("Sam Sales"), "lv2.example"
    Sheets("Sessions").Range("B2").Value = LiteView2Ctrl1.GetCookies("https://lv2.example/")
End Sub

Private Sub cmdClearAdmin_Click()
    LiteView2Ctrl2.ClearCookies
End Sub

Private Sub LiteView2Ctrl3_WebMessageReceived(ByVal EventName As String, ByVal Payload As Object)
    If EventName = "signin" Then LiteView2Ctrl3.SetCookie "session", SessionFor(Payload("user")), "lv2.example"
    Sheets("Sessions").Range("B4").Value = LiteView2Ctrl3.GetCookies("https://lv2.example/")
End Sub

Option Explicit

' Supplier Portal - Excel UserForm1 module; the PO is on sheet PO
Private Sub cmdSubmit_Click()
    Dim ref As String
    With LiteView2Ctrl1
        .Navigate "https://portal.northgate.example/"
        .SetElementValueById "user", "harborpoint"
        .SetElementValueById "password", PortalPassword
        .ClickElementById "signin"
        .WaitForElement "#orderForm", 10000
        .SetElementValueById "po", Sheets("PO").Range("B2")
        .SetElementValueById "contact", Sheets("PO").Range("B3")
        .SelectOptionById "country", Sheets("PO").Range("B4")
        .SetElementValueById "amount", Format(Sheets("PO").Range("B6"), "0.00")
        .SetCheckboxById "terms", True
        .ClickElementById "submit"
        .WaitForElement "#confirmation", 10000
        ref = .GetElementTextById("confirmation")   ' a JSON string: "NG-..."
    End With
    Sheets("PO").Range("B8").Value = Mid$(ref, 2, Len(ref) - 2)
End Sub

Private Sub cmdReadPrices_Click()
    Dim rows As Variant
    LiteView2Ctrl1.ClickElementById "prices"
    LiteView2Ctrl1.WaitForElement "#prices", 10000
    rows = LiteView2Ctrl1.JsonToRowArray(LiteView2Ctrl1.ExecuteScript("getPriceRows()"))   ' row 1 = headers
    Sheets("Price list").Range("A1").Resize(UBound(rows, 1), UBound(rows, 2)).Value = rows
End Sub

Private Sub LiteView2Ctrl1_WebViewReady()
    cmdSubmit.Enabled = True
End Sub

Private Sub LiteView2Ctrl1_DOMContentLoaded()
    lblProgress.Caption = "Portal page loaded"
End Sub

Option Explicit

' Supplier Portal - VB6 Form1 with the PO in text boxes
Private Sub cmdSubmit_Click()
    Dim ref As String
    With LiteView2Ctrl1
        .Navigate "https://portal.northgate.example/"
        .SetElementValueById "user", "harborpoint"
        .SetElementValueById "password", PortalPassword
        .ClickElementById "signin"
        .WaitForElement "#orderForm", 10000
        .SetElementValueById "po", txtPO.Text
        .SetElementValueById "contact", txtContact.Text
        .SelectOptionById "country", cboCountry.Text
        .SetElementValueById "amount", Format(lblTotal.Caption, "0.00")
        .SetCheckboxById "terms", True
        .ClickElementById "submit"
        .WaitForElement "#confirmation", 10000
        ref = .GetElementTextById("confirmation")   ' a JSON string: "NG-..."
    End With
    txtRef.Text = Mid$(ref, 2, Len(ref) - 2)
End Sub

Private Sub cmdReadPrices_Click()
    Dim rows As Variant
    LiteView2Ctrl1.ClickElementById "prices"
    LiteView2Ctrl1.WaitForElement "#prices", 10000
    rows = LiteView2Ctrl1.JsonToRowArray(LiteView2Ctrl1.ExecuteScript("getPriceRows()"))   ' row 1 = headers
    FillFlexGrid MSFlexGrid1, rows
End Sub

Private Sub LiteView2Ctrl1_WebViewReady()
    cmdSubmit.Enabled = True
End Sub

Private Sub LiteView2Ctrl1_DOMContentLoaded()
    lblProgress.Caption = "Portal page loaded"
End Sub

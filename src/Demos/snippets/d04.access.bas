Option Explicit

' Supplier Portal - Access form module (frmPurchaseOrder)
Private Sub cmdSubmit_Click()
    Dim ref As String
    With LiteView2Ctrl1
        .Navigate "https://portal.northgate.example/"
        .SetElementValueById "user", "harborpoint"
        .SetElementValueById "password", PortalPassword
        .ClickElementById "signin"
        .WaitForElement "#orderForm", 10000
        .SetElementValueById "po", Me.PONumber
        .SetElementValueById "contact", Me.Contact
        .SelectOptionById "country", Me.DeliveryCountry
        .SetElementValueById "amount", Format(Me.Total, "0.00")
        .SetCheckboxById "terms", True
        .ClickElementById "submit"
        .WaitForElement "#confirmation", 10000
        ref = .GetElementTextById("confirmation")   ' a JSON string: "NG-..."
    End With
    Me.SupplierRef = Mid$(ref, 2, Len(ref) - 2)
End Sub

Private Sub cmdReadPrices_Click()
    Dim rows As Variant
    LiteView2Ctrl1.ClickElementById "prices"
    LiteView2Ctrl1.WaitForElement "#prices", 10000
    rows = LiteView2Ctrl1.JsonToRowArray(LiteView2Ctrl1.ExecuteScript("getPriceRows()"))   ' row 1 = headers
    RowsToTable rows, "tblSupplierPrices"   ' your helper: INSERT one row per array row
End Sub

Private Sub LiteView2Ctrl1_WebViewReady()
    Me.cmdSubmit.Enabled = True
End Sub

Private Sub LiteView2Ctrl1_DOMContentLoaded()
    lblProgress.Caption = "Portal page loaded"
End Sub

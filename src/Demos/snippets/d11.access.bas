Option Explicit

' Web Data -> Sheet - Access form module (frmCatalogue)
Private Cart As New CartHost                          ' a class of yours the page calls

Private Sub Form_Load()
    LiteView2Ctrl1.BindScriptObject "cart", Cart
End Sub

Private Sub cmdImport_Click()
    Dim rows As Variant
    rows = LiteView2Ctrl1.JsonToRowArray(LiteView2Ctrl1.ExecuteScript("getRows()"))   ' 1-based, row 1 = headers
    RowsToTable rows, "tblCatalogue": Me.subCatalogue.Requery
End Sub

Private Sub Price_AfterUpdate()
    LiteView2Ctrl1.FireJsEvent "priceChanged", "{""sku"":""" & Me.SKU & """,""price"":" & Str$(Me.Price) & "}"
End Sub

Private Sub cmdAddToCart_Click()
    Dim total As Double
    total = LiteView2Ctrl1.CallScriptSync("addToCart", Me.SKU, 2)
    Me.lblTotal.Caption = Format(total, "0.00")
End Sub

Option Explicit

' Web Data -> Sheet - VB6 Form1 with an MSFlexGrid
Private Cart As New CartHost                          ' a class of yours the page calls

Private Sub Form_Load()
    LiteView2Ctrl1.BindScriptObject "cart", Cart
End Sub

Private Sub cmdImport_Click()
    Dim rows As Variant
    rows = LiteView2Ctrl1.JsonToRowArray(LiteView2Ctrl1.ExecuteScript("getRows()"))   ' 1-based, row 1 = headers
    FillFlexGrid MSFlexGrid1, rows
End Sub

Private Sub MSFlexGrid1_LeaveCell()
    LiteView2Ctrl1.FireJsEvent "priceChanged", "{""sku"":""" & MSFlexGrid1.TextMatrix(MSFlexGrid1.Row, 3) & """,""price"":" & Str$(Val(MSFlexGrid1.TextMatrix(MSFlexGrid1.Row, 2))) & "}"
End Sub

Private Sub cmdAddToCart_Click()
    Dim total As Double
    total = LiteView2Ctrl1.CallScriptSync("addToCart", MSFlexGrid1.TextMatrix(MSFlexGrid1.Row, 3), 2)
    lblTotal.Caption = Format(total, "0.00")
End Sub

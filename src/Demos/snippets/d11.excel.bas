Option Explicit

' Web Data -> Sheet - Excel UserForm1 module; the catalogue lands in Sheet1
Private Cart As New CartHost                          ' a class of yours the page calls

Private Sub UserForm_Initialize()
    LiteView2Ctrl1.BindScriptObject "cart", Cart
End Sub

Private Sub cmdImport_Click()
    Dim rows As Variant
    rows = LiteView2Ctrl1.JsonToRowArray(LiteView2Ctrl1.ExecuteScript("getRows()"))   ' 1-based, row 1 = headers
    Sheet1.Range("A1").Resize(UBound(rows, 1), UBound(rows, 2)).Value = rows
End Sub

Private Sub PriceChanged(ByVal Target As Range)   ' called from Sheet1's Change event
    LiteView2Ctrl1.FireJsEvent "priceChanged", "{""sku"":""" & Sheet1.Cells(ActiveCell.Row, 4).Value & """,""price"":" & Str$(Sheet1.Cells(ActiveCell.Row, 3).Value) & "}"
End Sub

Private Sub cmdAddToCart_Click()
    Dim total As Double
    total = LiteView2Ctrl1.CallScriptSync("addToCart", Sheet1.Cells(ActiveCell.Row, 4).Value, 2)
    Sheet1.Range("G1").Value = Format(total, "0.00")
End Sub

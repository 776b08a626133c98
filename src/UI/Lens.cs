/*
 * A three-member enum where Access is 0, Excel 1 and VB6 2.
 */
using System.Windows.Forms;
namespace LiteView2Showcase.UI {
enum Lens { Access, Excel, VB6 }
}

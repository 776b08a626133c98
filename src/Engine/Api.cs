/*
 * Integer codes for the engine, held as constants and grouped into event kinds, profiles, demo
 * numbers, general commands, per-demo commands and info keys.
 */
namespace LiteView2Showcase.Engine {
internal static class Api {
public const int EvReady=1, EvWeb=2, EvProduct=3, EvTrace=4, EvResult=5, EvFailed=6;
public const int ProfileDefault=0, ProfileSales=1, ProfileAdmin=2, ProfileGuest=3, ProfileIsolated=4;
public const int DemoCustomer360=1, DemoApprovals=2, DemoControls=3, DemoPortal=4, DemoPolicy=5, DemoInvoice=6, DemoAttachments=7, DemoDownloads=8, DemoProfiles=9, DemoLocalApp=10, DemoCatalogue=11, DemoPdfViewer=12;
public const int Versions=101, Find=102, FindStop=103, Status=104;
/// <summary>
/// Per-demo codes start at 100 plus ten times the demo number, so the D3 codes run from 130 to 134,
/// and ViewPdf at 165 sits in the D6 block.
/// </summary>
public const int D1PushOrders=110, D2PushInbox=120, D2OrderUpdated=121, D3LoadNotes=130, D3RequestNotes=131, D3PushMap=132, D3PushCalendar=133, D3PushResults=134, D4Step=140, D5SetPolicy=150, D5Back=151, D5Forward=152, D5Route=153, D5State=154, D6Render=160, D6SavePdf=161, D6Capture=162, D6PrintDialog=163, ViewPdf=165, D7Open=170, D7PdfToolbar=171, D8Cancel=180, D9SignIn=190, D9Session=191, D9Clear=192, D10Theme=200, D10Reveal=201, D11Import=210, D11PriceChanged=211, D11AddToCart=212;
public const int InfoEngineVersion=1, InfoBaseline=2, InfoUserData=3, InfoControlVersion=4, InfoRuntimeVersion=5, InfoOutputFolder=6;
}}

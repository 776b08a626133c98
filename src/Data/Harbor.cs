/*
 * Builds a repeatable sample data set of products, customers and orders in memory, and turns
 * orders into dictionary rows and money text for display. The constructor fills products first,
 * then customers, then orders, all from one seeded random generator. The order of random calls
 * therefore decides every generated value, so inserting or moving a call changes everything
 * generated after it. Orders are numbered only after sorting by date, so ids rise with order date.
 * Orders and lines hold references to the shared Customer and Product objects, and the row helpers
 * read through them when called.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace LiteView2Showcase.Data
{
    /// <summary>Customer record for Harbor Point Marine.</summary>
    internal sealed class Customer
    {
        public int Id;
        /// <summary>
        /// Notes holds an HTML fragment: a paragraph from NoteTexts followed by a list with account
        /// manager and credit limit.
        /// </summary>
        public string Name, Street, City, Country, Code, Region, Contact, Phone, Notes;
    }

    /// <summary>
    /// A Unit of "m" is the one value the code treats specially: it changes the generated quantity
    /// range and adds " m" in ItemsSummary.
    /// </summary>
    internal sealed class Product
    {
        public string Sku, Name, Category, Unit;
        public double Price;
        public int Stock;
    }

    internal sealed class OrderLine
    {
        public Product Product;
        public int Qty;
        /// <summary>
        /// Computed on each read from the product's current price. Example: 60 m at 7.70 gives
        /// 462.00.
        /// </summary>
        public double Amount { get { return Math.Round(Product.Price * Qty, 2); } }
    }

    internal sealed class Order
    {
        public int Id;
        public Customer Customer;
        public DateTime Date, Due, Delivery;
        public string Status, Stamp;
        /// <summary>
        /// Built by the HarborPoint constructor; it holds each product at most once and has at
        /// least one line.
        /// </summary>
        public List<OrderLine> Lines = new List<OrderLine>();
        /// <summary>
        /// Sums the already rounded line amounts, then rounds again so floating-point sums such as
        /// 0.1 + 0.2 do not show extra digits.
        /// </summary>
        public double Total { get { return Math.Round(Lines.Sum(l => l.Amount), 2); } }
        public string ItemsSummary
        {
            // Uses the product name up to its first comma. Example: a line of 4 "Deck cleat,
            // stainless 316" reads "Deck cleat x4", and 120 m of rope reads "Mooring rope 12 mm
            // x120 m".
            get { return string.Join(", ", Lines.Select(l => l.Product.Name.Split(',')[0] + " x" + l.Qty + (l.Product.Unit == "m" ? " m" : ""))); }
        }
    }

    /// <summary>
    /// The sample world: 40 harbour customers, a boat-gear catalogue, and orders from 2026,
    /// each order carrying invoice lines. Every string in here is fictional.
    /// </summary>
    internal sealed class HarborPoint
    {
        /// <summary>
        /// Fixed reference day: order dates are drawn before it and order status is derived from
        /// the days between it and the order date.
        /// </summary>
        public static readonly DateTime Today = new DateTime(2026, 9, 27);

        public readonly List<Customer> Customers = new List<Customer>();
        public readonly List<Product> Products = new List<Product>();
        public readonly List<Order> Orders = new List<Order>();
        /// <summary>
        /// These strings must equal the region column of Places, since customers copy their Region
        /// from there.
        /// </summary>
        public static readonly string[] Regions = { "Western Europe", "Southern Europe", "Northern & Central Europe" };

        /// <summary>
        /// Each row is country, two-letter code, region, then one or more cities from index 3 on; a
        /// customer's city is picked only from that tail.
        /// </summary>
        private static readonly string[][] Places =
        {
            new[] { "United Kingdom", "UK", "Western Europe", "Southampton", "Bristol", "Glasgow", "Hull" },
            new[] { "Ireland", "IE", "Western Europe", "Cork", "Galway" },
            new[] { "France", "FR", "Western Europe", "Lyon", "Brest", "Marseille" },
            new[] { "Belgium", "BE", "Western Europe", "Antwerp", "Ghent" },
            new[] { "Netherlands", "NL", "Western Europe", "Rotterdam", "Utrecht" },
            new[] { "Spain", "ES", "Southern Europe", "Valencia", "Bilbao" },
            new[] { "Portugal", "PT", "Southern Europe", "Porto", "Lisbon" },
            new[] { "Italy", "IT", "Southern Europe", "Genoa", "Naples" },
            new[] { "Germany", "DE", "Northern & Central Europe", "Hamburg", "Kiel", "Bremen" },
            new[] { "Denmark", "DK", "Northern & Central Europe", "Aarhus", "Esbjerg" },
            new[] { "Sweden", "SE", "Northern & Central Europe", "Gothenburg", "Malmo" },
            new[] { "Poland", "PL", "Northern & Central Europe", "Gdansk", "Szczecin" },
        };

        /// <summary>
        /// Each row is a company name and a country code; every code must occur in column 1 of
        /// Places, or the First lookup in the constructor throws.
        /// </summary>
        private static readonly string[,] Names =
        {
            { "Alder & Finch GmbH", "DE" }, { "Kestrel Marine Ltd", "UK" }, { "Brightwater Foods", "FR" },
            { "Oakridge Clinics", "NL" }, { "Summit Tools AB", "SE" }, { "Baltic Chandlers", "PL" },
            { "Harbourside Yachting", "UK" }, { "Corrib Boatworks", "IE" }, { "Maison Lestrade", "FR" },
            { "Scheldt Logistics", "BE" }, { "Van Dijk Watersport", "NL" }, { "Levante Nautica", "ES" },
            { "Douro Maritima", "PT" }, { "Liguria Vela", "IT" }, { "Nordwind Werft", "DE" },
            { "Jutland Fiskeri", "DK" }, { "Kattegat Marin", "SE" }, { "Wisla Porty", "PL" },
            { "Solent Rigging Co", "UK" }, { "Atlantic Moorings", "IE" }, { "Brittany Pontoons", "FR" },
            { "Ghent Canal Services", "BE" }, { "Maas Ferries", "NL" }, { "Cantabria Pesca", "ES" },
            { "Tejo Marina", "PT" }, { "Golfo Blu Charter", "IT" }, { "Elbe Hafenbedarf", "DE" },
            { "Limfjord Marine", "DK" }, { "Oresund Boats", "SE" }, { "Pomorze Yachts", "PL" },
            { "Clyde Workboats", "UK" }, { "Riviera Plaisance", "FR" }, { "Zeeland Offshore", "NL" },
            { "Costa Brava Charters", "ES" }, { "Amalfi Maritime", "IT" }, { "Kieler Segelhaus", "DE" },
            { "Bornholm Havn", "DK" }, { "Vastkusten Varv", "SE" }, { "Humber Marine Supply", "UK" },
            { "Algarve Boat Centre", "PT" },
        };

        private static readonly string[] Firsts = { "Maria", "Tom", "Anna", "Luca", "Sofia", "Jan", "Claire", "Pedro", "Ines", "Erik", "Nora", "Piotr", "Emma", "Hugo", "Lena", "Sean" };
        private static readonly string[] Lasts = { "Keller", "Brennan", "Moreau", "Rossi", "Silva", "de Vries", "Lindqvist", "Nowak", "Hansen", "Garcia", "Peeters", "Walsh", "Fischer", "Costa", "Berg", "Murphy" };

        // simple allowed HTML for the rich-text editor demo
        private static readonly string[] NoteTexts =
        {
            "Key account since 2019. <b>Prefers</b> Tuesday deliveries.",
            "Seasonal buyer: large orders in <b>March</b> and <b>September</b>.",
            "Asks for <u>pallet delivery</u> for chain and anchors.",
            "Pays early; offer the <b>2%</b> prompt-payment discount.",
            "New customer this year. Send the <i>full catalogue</i> with every invoice.",
            "Charter fleet of 14 boats. Safety gear audit every spring.",
        };

        public HarborPoint()
        {
            // A fixed seed makes every run produce the same customers, ids, orders and quantities.
            Random rng = new Random(20260927);

            // Create the product catalogue
            string[,] catalog =
            {
                { "DC-316", "Deck cleat, stainless 316", "Deck hardware", "pc", "28.00" },
                { "RP-12", "Mooring rope 12 mm", "Rope", "m", "7.70" },
                { "SH-08", "Shackle, galvanised 8 mm", "Deck hardware", "pc", "3.45" },
                { "FB-22", "Fender, cylindrical 22 cm", "Fenders", "pc", "19.90" },
                { "BH-40", "Boat hook, telescopic 1.4 m", "Deck hardware", "pc", "24.50" },
                { "LJ-150", "Life jacket 150N", "Safety", "pc", "44.00" },
                { "AN-10", "Anchor, galvanised 10 kg", "Anchoring", "pc", "89.00" },
                { "CH-06", "Anchor chain 6 mm", "Anchoring", "m", "6.10" },
                { "BL-02", "Block, single sheave", "Rigging", "pc", "15.80" },
                { "HK-35", "Hull cleaner 1 L", "Care", "bottle", "12.40" },
                { "NL-20", "Navigation light set", "Electrics", "set", "64.00" },
                { "BP-12", "Bilge pump 12 V", "Electrics", "pc", "58.50" },
            };
            // Stock ranges from 40 to 939, since Next's upper bound is exclusive.
            for (int i = 0; i < catalog.GetLength(0); i++)
                Products.Add(new Product
                {
                    Sku = catalog[i, 0], Name = catalog[i, 1], Category = catalog[i, 2], Unit = catalog[i, 3],
                    Price = double.Parse(catalog[i, 4], CultureInfo.InvariantCulture), Stock = 40 + rng.Next(0, 900)
                });

            // Customers: Alder & Finch has id 10482
            HashSet<int> ids = new HashSet<int> { 10482 };
            // One customer per Names row, in table order, so index 0 is always the customer given
            // the fixed id.
            for (int i = 0; i < Names.GetLength(0); i++)
            {
                var p = Places.First(q => q[1] == Names[i, 1]);
                // The first customer keeps the id pre-seeded in ids; every other customer redraws
                // until it gets an unused id in the range 10300 to 10998, so that fixed id is
                // never handed out twice.
                int id = i == 0 ? 10482 : 0;
                while (id == 0 || (i > 0 && ids.Contains(id))) id = 10300 + rng.Next(0, 699);
                ids.Add(id);
                // Street numbers run from 1 to 179, phone prefixes from +30 to +49, and the credit
                // limit from 5000 to 24000 in steps of 1000; note texts and account managers cycle
                // by index rather than by random draw.
                Customers.Add(new Customer
                {
                    Id = id, Name = Names[i, 0], Country = p[0], Code = p[1], Region = p[2],
                    City = p[3 + rng.Next(0, p.Length - 3)],
                    Street = rng.Next(1, 180) + " " + new[] { "Harbour Walk", "Quay Road", "Dock Street", "Marina Way", "Pier Lane", "Canal Street" }[rng.Next(0, 6)],
                    Contact = Firsts[rng.Next(0, Firsts.Length)] + " " + Lasts[rng.Next(0, Lasts.Length)],
                    Phone = "+" + (30 + rng.Next(0, 20)) + " " + rng.Next(100, 999) + " " + rng.Next(1000, 9999),
                    Notes = "<p>" + NoteTexts[i % NoteTexts.Length] + "</p><ul><li>Account manager: " + Firsts[(i * 3) % Firsts.Length] + "</li><li>Credit limit EUR " + (5 + rng.Next(0, 20)) * 1000 + "</li></ul>",
                });
            }

            // Orders from early January through 27 September 2026
            DateTime start = new DateTime(2026, 1, 5);
            // Orders are collected here unsorted and only copied into Orders after they are sorted
            // and numbered.
            List<Order> all = new List<Order>();
            foreach (Customer c in Customers)
            {
                // Each customer gets between 8 and 24 orders.
                int n = 8 + rng.Next(0, 17);
                for (int k = 0; k < n; k++)
                {
                    // The day offset is below the day count to Today, so every order date lies
                    // before Today and its age is at least one day.
                    Order o = new Order { Customer = c, Date = start.AddDays(rng.Next(0, (Today - start).Days)) };
                    // Up to four draws per order; a repeated product is skipped instead of
                    // redrawn, so an order ends with one to four distinct lines.
                    int lines = 1 + rng.Next(0, 4);
                    HashSet<int> used = new HashSet<int>();
                    for (int l = 0; l < lines; l++)
                    {
                        int pi = rng.Next(0, Products.Count);
                        if (!used.Add(pi)) continue;
                        Product p = Products[pi];
                        // Metre goods are ordered from 50 to 300 in steps of 10; other units from
                        // 2 to 60.
                        o.Lines.Add(new OrderLine { Product = p, Qty = p.Unit == "m" ? 50 + rng.Next(0, 26) * 10 : 2 + rng.Next(0, 59) });
                    }
                    all.Add(o);
                }
            }
            // Sorting before numbering makes ids follow date order.
            all.Sort((a, b) => a.Date.CompareTo(b.Date));
            int nextId = 5000;
            foreach (Order o in all)
            {
                // Ids start at 5000 and rise by one per order.
                o.Id = nextId++;
                int age = (Today - o.Date).Days;
                // Thresholds are checked from oldest down: age 50 gives Paid, 20 gives Shipped, 10
                // gives Open, and 3 gives Pending.
                o.Status = age > 40 ? "Paid" : age > 14 ? "Shipped" : age > 6 ? "Open" : "Pending";
                o.Due = o.Date.AddDays(30);
                // Delivery spreads over 30 days after a fixed base date from the id alone.
                // Example: id 5003 gives 35021 mod 30 = 11 days.
                o.Delivery = new DateTime(2026, 10, 1).AddDays((o.Id * 7) % 30);
                Orders.Add(o);
            }
        }

        /// <summary>
        /// Linear search; returns null when no customer or order has the id.
        /// </summary>
        public Customer CustomerById(int id) { return Customers.FirstOrDefault(c => c.Id == id); }
        public Order OrderById(int id) { return Orders.FirstOrDefault(o => o.Id == id); }

        /// <summary>One grid row as a dictionary, for Json.Rows.</summary>
        public static IDictionary<string, object> OrderRow(Order o)
        {
            // Dates are written as invariant yyyy-MM-dd text and Total stays a double, which
            // Json.Value prints with a dot decimal separator.
            return new Dictionary<string, object>
            {
                { "OrderID", o.Id }, { "OrderDate", o.Date.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture) },
                { "CustomerID", o.Customer.Id }, { "Customer", o.Customer.Name }, { "Country", o.Customer.Country },
                { "City", o.Customer.City }, { "Region", o.Customer.Region },
                { "Total", o.Total }, { "Status", o.Status },
            };
        }

        public static IDictionary<string, object> InboxRow(Order o)
        {
            // Stamp is never set by the constructor, so it reads as an empty string until
            // something assigns it.
            return new Dictionary<string, object>
            {
                { "OrderID", o.Id }, { "Customer", o.Customer.Name }, { "Total", o.Total }, { "Status", o.Status },
                { "Lines", o.Lines.Count }, { "Due", o.Due.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture) },
                { "Items", o.ItemsSummary }, { "Stamp", o.Stamp ?? "" },
            };
        }

        /// <summary>One row per invoice line, ready for Json.Rows.</summary>
        public static IEnumerable<IDictionary<string, object>> InvoiceRows(Order o)
        {
            // Lazily yields one row per line, repeating the order and customer fields; the invoice
            // date is the order date plus one day, and Price is the unit price, not the line
            // amount.
            foreach (OrderLine l in o.Lines)
                yield return new Dictionary<string, object>
                {
                    { "InvoiceNo", "INV-26-" + o.Id }, { "InvoiceDate", o.Date.AddDays(1).ToString("d MMM yyyy", CultureInfo.InvariantCulture) },
                    { "DueDate", o.Due.ToString("d MMM yyyy", CultureInfo.InvariantCulture) },
                    { "OrderID", o.Id }, { "CustomerID", o.Customer.Id }, { "Customer", o.Customer.Name },
                    { "Street", o.Customer.Street }, { "City", o.Customer.City }, { "Country", o.Customer.Country },
                    { "Status", o.Status }, { "Item", l.Product.Sku }, { "Description", l.Product.Name },
                    { "Qty", l.Qty }, { "Price", l.Product.Price },
                };
        }

        /// <summary>Euro display money text with thousands separators.</summary>
        public static string Money(double v) { return "€" + v.ToString("#,##0", CultureInfo.InvariantCulture); }
        /// <summary>
        /// Money rounds to whole euros, for example 1234.56 gives "€1,235"; MoneyCents keeps two
        /// places and gives "€1,234.56".
        /// </summary>
        public static string MoneyCents(double v) { return "€" + v.ToString("#,##0.00", CultureInfo.InvariantCulture); }
    }
}

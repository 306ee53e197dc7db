using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Net;
using System.ServiceModel;
using CallBizDTO;
using Xunit;

namespace DorvoFen.Tests
{
    /// <summary>Products and bundles (J24), customers' products and free periods (J25), monthly debits (J7), payment (J8).</summary>
    [Collection("service")]
    public class BillingTests
    {
        private readonly ServiceFixture fixture;
        private readonly ICBInternalService service;

        public BillingTests(ServiceFixture fixture)
        {
            this.fixture = fixture;
            service = fixture.Client();
        }

        private int NewProduct()
        {
            // The insert and the id query run as one batch, so last_insert_rowid(), an SQLite
            // function, returns the id of the row just inserted.
            return Convert.ToInt32(fixture.Sql("INSERT INTO Products (IsActive) VALUES (1); SELECT last_insert_rowid()"));
        }

        /// <summary>
        /// The customer is saved through the service first because its returned id is needed for
        /// the CustomerProduct rows; with no product ids given, no products are saved.
        /// </summary>
        private int NewCustomer(string title, bool active, DateTime? endService, params int[] products)
        {
            int id = service.SaveCustomer(new Customer { Title = title, IsActive = active, EndService = endService });
            if (products.Length > 0)
            {
                service.SaveCustomerProducts(products.Select(p => new CustomerProduct { CustomerID = id, ProductID = p, IsActive = true }).ToArray());
            }
            return id;
        }

        [Fact]
        public void ProductsAndBundlesSavedAreReadBack()
        {
            // A random mark from 100000 to 899999 tags this test's two products through
            // Distribution so they can be found among products left by other tests; ordering by
            // Distribution puts the active one (mark) first and the inactive one (mark + 1)
            // second.
            int mark = new Random().Next(100000, 900000);
            service.SaveProduct(new[] { new Product { IsActive = true, Distribution = mark }, new Product { IsActive = false, Distribution = mark + 1 } });
            Product[] mine = service.GetAllProducts().Where(p => p.Distribution == mark || p.Distribution == mark + 1).OrderBy(p => p.Distribution).ToArray();
            Assert.Equal(new[] { true, false }, mine.Select(p => p.IsActive));
            // GetProductByID still returns the inactive product, and an id that cannot exist, such
            // as -1, gives null.
            Assert.Equal(mark + 1, service.GetProductByID(mine[1].ID).Distribution);
            Assert.Null(service.GetProductByID(-1));

            service.SaveBundle(new[]
            {
                new Bundle { IsActive = true, BundleProducts = { new BundleProduct { ProductID = mine[0].ID, IsActive = true }, new BundleProduct { ProductID = mine[1].ID, IsActive = true } } },
                new Bundle { IsActive = false, BundleProducts = { new BundleProduct { ProductID = mine[1].ID, IsActive = true } } },
            });
            // Only the first, active bundle contains mine[0], so Single picks it out among all
            // listed bundles.
            Bundle bundle = service.GetAllBundles().Single(b => b.BundleProducts.Any(bp => bp.ProductID == mine[0].ID));
            // GetBundleByID fills each BundleProduct's Product, which is why Distribution can be
            // read through it; the sorted values must be mark and mark + 1.
            Assert.Equal(new[] { mark, mark + 1 }, service.GetBundleByID(bundle.ID).BundleProducts.Select(bp => bp.Product.Distribution.Value).OrderBy(d => d));
            Assert.Null(service.GetBundleByID(-1));
            // The inactive bundle is saved but not listed.
            Assert.Single(service.GetAllBundles(), b => b.BundleProducts.Any(bp => bp.ProductID == mine[1].ID));

            BundleProduct[] items = service.GetBundleProductsByBundleID(bundle.ID);
            Assert.Equal(2, items.Length);
            BundleProduct second = items.Single(bp => bp.ProductID == mine[1].ID);
            second.IsActive = false;
            // Saving the link with IsActive false leaves it out of GetBundleProductsByBundleID, so
            // only mine[0] is returned afterwards.
            service.SaveBundleProducts(new[] { second });
            Assert.Equal(mine[0].ID, service.GetBundleProductsByBundleID(bundle.ID).Single().ProductID);
        }

        [Fact]
        public void CustomerProductsAndFreePeriodsAreKeptWithTheirHistory()
        {
            int p1 = NewProduct(), p2 = NewProduct();
            int customer = NewCustomer("Free period customer", true, null, p1);
            service.SaveCustomerProductsFromDashBoard(customer, p2, 12.5f, 1, new DateTime(2030, 2, 1));
            // A second dashboard save for the same customer and product changes the existing row
            // rather than adding one: the list below still holds just p1 and p2, and p2's row has
            // the later value 20, data type 2 and the March start.
            service.SaveCustomerProductsFromDashBoard(customer, p2, 20f, 2, new DateTime(2030, 3, 1));

            CustomerProduct[] products = service.GetCustomerProducts(customer).CustomerProducts.OrderBy(cp => cp.ID).ToArray();
            Assert.Equal(new[] { p1, p2 }, products.Select(cp => cp.ProductID.Value));
            Assert.Equal(p2, products[1].Product.ID);
            Assert.Equal(20m, products[1].DataValue);
            Assert.Equal(2, products[1].ProductDataType);
            Assert.Equal(new DateTime(2030, 3, 1), products[1].StartDate);

            int cp1 = products[0].ID;
            // Id 0 creates a free period and returns its new id; passing that id back edits the
            // same period, so the second call returns the same id while moving the end date and
            // changing the type to 2.
            int free = service.SetCustomerProductFree(0, cp1, new DateTime(2030, 4, 1), new DateTime(2030, 4, 30), "add", 1);
            Assert.Equal(free, service.SetCustomerProductFree(free, cp1, new DateTime(2030, 4, 1), new DateTime(2030, 6, 30), "edit", 2));
            int other = service.SetCustomerProductFree(0, products[1].ID, new DateTime(2030, 8, 1), new DateTime(2030, 8, 31), "add", 1);
            Assert.NotEqual(free, other);

            // The current periods show one row each, with the edited values, in the order they
            // were created.
            DataRow[] periods = service.GetCustomerProductFree(customer).Rows.Cast<DataRow>().ToArray();
            Assert.Equal(new[] { free, other }, periods.Select(r => (int)r["free_product_id"]));
            Assert.Equal(new DateTime(2030, 6, 30), (DateTime)periods[0]["free_end_date"]);
            Assert.Equal(2, (int)periods[0]["free_type_id"]);

            DataRow[] history = service.GetCustomerProductFreeHistory(customer).Rows.Cast<DataRow>().ToArray();
            // The history keeps one row per call with its action text, so the first row still
            // holds the April end date from before the edit; an unknown customer id gives an empty
            // table.
            Assert.Equal(new[] { "add", "edit", "add" }, history.Select(r => (string)r["type_action"]));
            Assert.Equal(new[] { free, free, other }, history.Select(r => (int)r["free_product_id"]));
            Assert.Equal(new DateTime(2030, 4, 30), (DateTime)history[0]["free_end_date"]);
            Assert.Empty(service.GetCustomerProductFreeHistory(-1).Rows);
        }

        [Fact]
        public void DebitsCoverTheMonthsCustomersAndDeleteRemovesOnlyThatMonth()
        {
            int p1 = NewProduct(), p2 = NewProduct();
            int active = NewCustomer("Active", true, null, p1, p2);
            int endedInMonth = NewCustomer("Ended in May", false, new DateTime(2031, 5, 20), p1);
            int endedBefore = NewCustomer("Ended in April", false, new DateTime(2031, 4, 30), p1);
            int activeCp2 = service.GetCustomerProducts(active).CustomerProducts.Single(cp => cp.ProductID == p2).ID;
            // Product 2 of the active customer is free in June.
            service.SetCustomerProductFree(0, activeCp2, new DateTime(2031, 6, 1), new DateTime(2031, 6, 30), "add", 1);

            // For the May run, the inactive customer whose service ended inside May is returned
            // with its end date appended as "(dd/MM/yyyy)"; the customer that ended in April and
            // the active customer are not in this list.
            Customer ended = service.GetAllCustomersForDebits(5, 2031).Single(c => c.ID == endedInMonth);
            Assert.Equal("Ended in May(20/05/2031)", ended.Title);
            Assert.DoesNotContain(service.GetAllCustomersForDebits(5, 2031), c => c.ID == endedBefore || c.ID == active);
            // The Full variant does return the active customer; with the third argument set to
            // endedBefore, the only one of this test's customers it returns is endedInMonth.
            Assert.Contains(service.GetAllCustomersForDebitsFull(5, 2031, active - 1), c => c.ID == active);
            Assert.Equal(new[] { endedInMonth }, service.GetAllCustomersForDebitsFull(5, 2031, endedBefore).Select(c => c.ID).Where(id => id >= active));

            service.setCharge(5, 2031);
            service.setCharge(6, 2031);
            Func<int, string[]> mine = month => service.GetDebitsToMonthAndYear(month, 2031, 0)
                .Where(d => d.CustomerID >= active && d.CustomerID <= endedBefore).Select(d => d.CustomerID + "/" + d.ProductID).OrderBy(s => s).ToArray();
            // May gets both products of the active customer and p1 of the customer that ended in
            // May; June gets only active/p1, because p2 is free for all of June and the ended
            // customers are left out.
            Assert.Equal(new[] { active + "/" + p1, active + "/" + p2, endedInMonth + "/" + p1 }.OrderBy(s => s), mine(5));
            Assert.Equal(new[] { active + "/" + p1 }, mine(6));

            Debit[] may = service.GetDebitsToMonthAndYear(5, 2031, 0).ToArray();
            // Charge numbers run from 1 up to the number of May debits, in the order returned;
            // with 1 as the third argument the first debit is dropped, so for five debits only
            // charge numbers 2 to 5 come back.
            Assert.Equal(Enumerable.Range(1, may.Length), may.Select(d => d.ChargeNumber));
            Assert.Equal(may.Skip(1).Select(d => d.ID), service.GetDebitsToMonthAndYear(5, 2031, 1).Select(d => d.ID));

            // The hand-made debit takes the next free charge number and is then listed among May's
            // debits like the generated ones.
            service.SaveDebitAndTransferToAccount(new[] { new Debit { ChargeNumber = may.Length + 1, Month = 5, Year = 2031, CustomerID = endedInMonth, ProductID = p2 } }.ToList());
            Assert.Contains(endedInMonth + "/" + p2, mine(5));

            service.deleteCharge(5, 2031);
            // deleteCharge removes every May debit, including the one saved by hand, while June's
            // debits stay as they were.
            Assert.Empty(service.GetDebitsToMonthAndYear(5, 2031, 0));
            Assert.Equal(new[] { active + "/" + p1 }, mine(6));

            // An invalid month makes the service call fail, which reaches the client as a
            // FaultException.
            Assert.ThrowsAny<FaultException>(() => service.setCharge(13, 2031));
        }

        [Fact]
        public void PayWaysAreReadAndCardsAreTokenisedAtTheGateway()
        {
            int company = Convert.ToInt32(fixture.Sql("INSERT INTO Companies (PelecardUrl, PelecardTerminal, PelecardUser, PelecardPassword) VALUES ('http://127.0.0.1:18090/pelecard', '0962210', 'billing', 'secret'); SELECT last_insert_rowid()"));
            int customer = service.SaveCustomer(new Customer { Title = "Pays by card", IsActive = true, CompanyID = company, CustomerPayWays =
            {
                new CustomerPayWay { PayWayID = 1, CC_Owner = "Dana Levi", CC_ExpirationDate = "122030", IsActive = true },
                new CustomerPayWay { PayWayID = 2, CC_Owner = "Dana Levi", IsActive = false },
            } });
            // Both pay ways come back, the inactive one included.
            Assert.Equal(new[] { 1, 2 }, service.GetCustomerPayWay(customer).CustomerPayWays.Select(w => w.PayWayID.Value).OrderBy(i => i));

            CallBizDTO.BLL.CreditCardTokenResponse declined = service.GetCreditCardToken("4580000000001234", "1230", company);
            Assert.Equal("033", declined.StatusCode);
            Assert.Null(declined.ResultData);
            Assert.Equal("003", service.GetCreditCardToken("4580000000001234", "1330", company).StatusCode);
            Assert.Null(service.GetCreditCardToken("4580000000001234", "1230", null).StatusCode);
            try
            {
                new WebClient().UploadString("http://127.0.0.1:18090/pelecard/approve", "");
                CallBizDTO.BLL.CreditCardTokenResponse approved = service.GetCreditCardToken("4580000000001234", "1230", company);
                Assert.Equal("000", approved.StatusCode);
                Assert.StartsWith("TK1234", approved.ResultData.Token);
            }
            finally
            {
                new WebClient().UploadString("http://127.0.0.1:18090/pelecard/decline", "");
            }
            string[] log = File.ReadAllLines(Path.Combine(ServiceFixture.Repo, "run/standin/pelecard-requests.log"));
            Assert.Contains(log, l => l.Contains("\"terminalNumber\":\"0962210\"") && l.Contains("\"StatusCode\":\"033\""));
        }
    }
}

/*
 * Runs the entity model directly against a fresh SQLite file, outside the service, to check that
 * self-tracking entities round-trip. A new graph is inserted, then edited and partly deleted in a
 * second context, and read back in a third. Separate contexts make each step go through the
 * database rather than through cached objects.
 */
using System.Diagnostics;
using System.IO;
using System.Linq;
using CallBizDTO;
using Xunit;

namespace DorvoFen.Tests
{
    public class DataLayerTests
    {
        private static string CreateDatabase()
        {
            // A random name in the temp folder gives each run its own database file.
            string file = Path.Combine(Path.GetTempPath(), "datalayer-" + Path.GetRandomFileName() + ".db");
            // The repository root is taken as four levels above the test assembly's folder. The
            // create script is run with bash and waited for, so the file exists before use.
            string repo = Path.GetFullPath(Path.Combine(Path.GetDirectoryName(typeof(DataLayerTests).Assembly.Location), "../../../.."));
            Process.Start(new ProcessStartInfo("bash", "\"" + Path.Combine(repo, "db/create.sh") + "\" \"" + file + "\"") { UseShellExecute = false }).WaitForExit();
            return file;
        }

        private static CallBizEntities NewDatabase(string file)
        {
            // An Entity Framework connection string: the model's three metadata resources, the
            // SQLite EF6 provider, and the file as data source.
            return new CallBizEntities("metadata=res://*/Model1.csdl|res://*/Model1.ssdl|res://*/Model1.msl;provider=System.Data.SQLite.EF6;provider connection string=\"Data Source=" + file + "\"");
        }

        [Fact]
        public void CustomerWithDepartmentsIsSavedUpdatedAndDeleted()
        {
            string file = CreateDatabase();
            using (CallBizEntities context = NewDatabase(file))
            {
                Customer customer = new Customer { Title = "Acme", SubscriberNum = "0501" };
                customer.Departments.Add(new Department { Name = "Sales", Priority = 50 });
                customer.Departments.Add(new Department { Name = "Support", Priority = 75 });
                // ApplyChanges brings the new customer and both departments into the context, and
                // SaveChanges fills in the generated id.
                context.Customers.ApplyChanges(customer);
                context.SaveChanges();
                Assert.True(customer.ID > 0);
            }
            using (CallBizEntities context = NewDatabase(file))
            {
                Customer loaded = context.Customers.Include("Departments").Single();
                Assert.Equal(ObjectState.Unchanged, loaded.ChangeTracker.State);
                Assert.Equal(new[] { "Sales", "Support" }, loaded.Departments.Select(d => d.Name).OrderBy(n => n).ToArray());
                Department sales = loaded.Departments.Single(d => d.Name == "Sales");
                // Without StartTracking before the edit, the phone change would not be recorded as
                // Modified.
                sales.StartTracking();
                sales.Phone = "03-5550000";
                Assert.Equal(ObjectState.Modified, sales.ChangeTracker.State);
                loaded.Departments.Single(d => d.Name == "Support").MarkAsDeleted();
                // Applying the root customer carries both the modified and the deleted department
                // into the save.
                context.Customers.ApplyChanges(loaded);
                context.SaveChanges();
            }
            using (CallBizEntities context = NewDatabase(file))
            {
                Department left = context.Departments.Single();
                Assert.Equal("Sales", left.Name);
                Assert.Equal("03-5550000", left.Phone);
            }
        }
    }
}

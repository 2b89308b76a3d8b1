/*
 * Checks that, without a valid licence, menu access still holds when Request.Start's fourth
 * argument is 2 and is lost at 3.
 */
using Torbeto.Repository.MsSql;
using Xunit;

namespace Torbeto.Tests
{
    public class LicenceTests
    {
        [Fact]
        public void WithoutAValidLicenceAccessLastsTwoDaysOfLog()
        {
            Request.Start("NoSuchAuditFile", "nobody", "wrong", 2);
            using (var db = new UnitOfWork())
            {
                Assert.False(db.FileSettings.HasValidLicence(false));
                Assert.True(db.FileSettings.HasMenuAccess(false));
            }
            // The only change from the first session is 2 becoming 3.
            Request.Start("NoSuchAuditFile", "nobody", "wrong", 3);
            using (var db = new UnitOfWork())
                Assert.False(db.FileSettings.HasMenuAccess(false));
        }
    }
}

/*
 * Checks AssetBundleInfo.Parse on patch-list rows: four fields give a bundle whose version digits
 * become versionNumber, and writing versionNumber rebuilds versionString.
 */
using Xunit;

namespace Game.Tests
{
    /// <summary>The version list the patch server sends: one bundle a row, four tab-separated fields.</summary>
    public class PatchListTests
    {
        [Fact]
        public void ARowOfFourFieldsIsABundleAndItsVersionKeysTheCache()
        {
            Assert.True(AssetBundleInfo.Parse("0.1.2.3.4\tSQLiteData\t2048\tabc", out AssetBundleInfo row));
            Assert.Equal("SQLiteData", row.fileName);
            Assert.Equal(2048L, row.size);
            Assert.Equal(1234, row.versionNumber);

            // Setting 123456 reads back as 12.3.4.5.6, so versionString is rebuilt from the
            // number.
            row.versionNumber = 123456;
            Assert.Equal("12.3.4.5.6", row.versionString);
        }

        [Fact]
        public void ARowOfAnyOtherFieldCountIsNotABundle()
        {
            // Three fields fail the parse and leave row null.
            Assert.False(AssetBundleInfo.Parse("0.1.2.3.4\tSQLiteData\t2048", out AssetBundleInfo row));
            Assert.Null(row);
        }
    }
}

/*
 * Checks ArgumentHelper and BasicXMLSerialization from Prinera.Utilities.General: a null argument
 * and a whitespace-only string each throw, an object survives an XML round trip, and input that is
 * not XML deserializes to null instead of throwing.
 */
using System;
using Prinera.Utilities.General;
using Xunit;

namespace Prinera.Tests.Utilities
{
    public class HandOnTests
    {
        public class Item { public string Name { get; set; } }

        [Fact]
        public void ArgumentChecksAndXmlRoundTripHandOnToTheSharedOnes()
        {
            Assert.Throws<ArgumentNullException>(() => ArgumentHelper.CheckNotNull<object>("value", null));
            Assert.Throws<ArgumentOutOfRangeException>(() => ArgumentHelper.CheckNotNullOrEmpty("value", "  "));
            var xml = BasicXMLSerialization.SerializeXML<Item>(new Item { Name = "session" });
            Assert.Equal("session", BasicXMLSerialization.DeSerializeXML<Item>(xml).Name);
            Assert.Null(BasicXMLSerialization.DeSerializeXML<Item>("not xml"));
        }
    }
}

/*
 * Tests three helper classes directly, with no game running: an XML round trip and its result for
 * malformed text, line-line and line-rectangle intersection, and the random colour picker given
 * ranges that leave it no choice.
 */
using CydeVex;
using Microsoft.Xna.Framework;
using Xunit;

namespace BattleHigh2.Tests
{
    public class HelperTests
    {
        public class Sample
        {
            public string Name;
            public int[] Values;
        }

        [Fact]
        public void XMLHelperRoundTripsAnObjectAndGivesDefaultForBadXml()
        {
            string xml = XMLHelper.ConvertObjectToXMLString(new Sample { Name = "Jiro", Values = new[] { 3, 4 } });
            Sample back = XMLHelper.ConvertXMLString<Sample>(xml);

            Assert.Equal("Jiro", back.Name);
            Assert.Equal(new[] { 3, 4 }, back.Values);
            // The text stops inside an open element, so it is not well-formed XML; the test
            // expects the default for a reference type, null, and no exception.
            Assert.Null(XMLHelper.ConvertXMLString<Sample>("<Sample><Name>"));
        }

        [Fact]
        public void IntersectionHelperFindsCrossingsAndMisses()
        {
            Vector2 at;
            // The two diagonals of the square from (0,0) to (10,10) cross at its centre, (5,5).
            Assert.True(IntersectionHelper.LineLineIntersection(0, 0, 10, 10, 0, 10, 10, 0, out at));
            Assert.Equal(new Vector2(5, 5), at);
            // The lines y = x and y = 5 - x meet at x = 2.5, which lies outside both short
            // segments, so this is a miss; the out value then holds NaN, not a stale point.
            Assert.False(IntersectionHelper.LineLineIntersection(0, 0, 1, 1, 5, 0, 6, -1, out at));
            Assert.True(float.IsNaN(at.X));

            Rectangle box = new Rectangle(10, 10, 20, 20);
            // The box spans 10 to 30 on both axes; the first segment runs along y = 20 and ends at
            // x = 15, inside it, while the second stays left of x = 10.
            Assert.True(IntersectionHelper.LineRectIntersection(box, new Vector2(0, 20), new Vector2(15, 20)));
            Assert.False(IntersectionHelper.LineRectIntersection(box, new Vector2(0, 0), new Vector2(5, 40)));
        }

        [Fact]
        public void RandomColourTakesItsAlphaInTheRangeOfItsChannels()
        {
            // Each minimum equals its maximum, so nothing is random: channel values in 0..1 map to
            // bytes, red 1 giving 255 and alpha 1 giving 255, the same scale as the colour
            // channels.
            Assert.Equal(new Color(255, 0, 0, 255), new HelperRandom().RandColor(1, 1, 0, 0, 0, 0, 1, 1));
        }
    }
}

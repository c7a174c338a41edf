/*
 * Checks small utility types by building each one directly: removal from the middle of a queue,
 * inclusive range ends, an enumerator that can restart, bit packing of floats, and object
 * serialization to bytes and back.
 */
using System.Collections.Generic;
using Game.Core.Types;
using Solvovel.App.Utils;
using WRUtils;
using Xunit;

namespace Tests.Core
{
    public class CollectionRulesTests
    {
        [Fact]
        public void QueueWithRemovingKeepsOrderAfterRemovingFromTheMiddle()
        {
            var queue = new QueueWithRemoving<string>();
            queue.Enqueue("a");
            queue.Enqueue("b");
            queue.Enqueue("c");
            queue.Enqueue("b");

            // Only the first "b" is taken out, so the count drops from 4 to 3 and the later "b"
            // stays at the back.
            Assert.True(queue.Remove("b"));
            Assert.Equal(3, queue.Count);
            Assert.Equal("a", queue.Dequeue());
            Assert.Equal("c", queue.Dequeue());
            Assert.True(queue.Contains("b"));
            Assert.False(queue.Remove("x"));
        }

        [Fact]
        public void RangeContainsBothEndsOnly()
        {
            var range = new Range<int>(1, 5);
            Assert.True(range.Contains(1));
            Assert.True(range.Contains(5));
            Assert.False(range.Contains(0));
            Assert.False(range.Contains(6));
            // A range with its ends reversed contains nothing between them. Equality also depends
            // on the order of the ends.
            Assert.False(new Range<int>(5, 1).Contains(3));
            Assert.Equal(range, new Range<int>(1, 5));
            Assert.NotEqual(range, new Range<int>(5, 1));
        }

        [Fact]
        public void ResetableEnumeratorStopsAtTheEndAndStartsAgain()
        {
            var e = new ResetableEnumerator<string>(new List<string> { "x", "y" });
            // Current is null until the first MoveNext.
            Assert.Null(e.Current);
            Assert.True(e.MoveNext());
            Assert.False(e.IsLastElement());
            Assert.True(e.MoveNext());
            Assert.True(e.IsLastElement());
            // After the last element MoveNext returns false, and Current keeps the last value.
            Assert.False(e.MoveNext());
            Assert.Equal("y", e.Current);
            e.Reset();
            Assert.True(e.MoveNext());
            Assert.Equal("x", e.Current);
        }

        [Fact]
        public void FloatConvertPacksIntoBitsAndBack()
        {
            // 0.5 in 8 bits gives 127, which is 255 × 0.5 with its fraction dropped.
            Assert.Equal(127u, FloatConvert.NormalizedToUint(0.5f, 8));
            // ToUint is given 1/100 where FromUint is given 100 for the same packing. The round
            // trip is compared at zero decimal places.
            uint packed = FloatConvert.ToUint(75f, 50f, 1f / 100f, 10);
            Assert.Equal(75f, FloatConvert.FromUint(packed, 50f, 100f, 10), 0);
        }

        [Fact]
        public void SerializationUtilsRoundTripsAnObject()
        {
            var bytes = SerializationUtils.ObjectToByteArray(new Dictionary<string, int> { { "gold", 7 } });
            var back = (Dictionary<string, int>)SerializationUtils.ByteArrayToObject(bytes);
            Assert.Equal(7, back["gold"]);
        }
    }
}

/*
 * Checks the four-digit level code. Decode turns a code string into the player-facing sentence or
 * an error text. ParseByteData splits an int into game type, goals, spawn point and lock flags.
 * CreateRandomLevel draws codes, optionally capped by a clamp code. The random check seeds
 * UnityEngine.Random so its 2000 draws repeat from run to run.
 */
using System.Collections.Generic;
using System.Linq;
using Xunit;
using BData = ByteDataParser.BData;

namespace Tests
{
    /// <summary>Level codes (ByteDataParser): digits from the right are lock, start point, goal, game type.</summary>
    public class LevelCodeTests
    {
        /// <summary>
        /// 2531 reads right to left as lock 1, spawn 3, goal 5 and type 2, which Decode shows as 50
        /// kills. Type 1 with goal 2 becomes 2 minutes, type 0 fails to parse, and a three-digit
        /// code is refused by its length.
        /// </summary>
        [Theory]
        [InlineData("2531", "Kill 50 zombies at spawn point № 3. Level is Locked")]
        [InlineData("1200", "Survive 2 minutes at spawn point № 0. Level is unlocked")]
        [InlineData("3070", "Survive at spawn point № 7. Level is unlocked")]
        [InlineData("4002", "Story at spawn point № 0. Level is Locked")]
        [InlineData("0531", "Parse error")]
        [InlineData("253", "ByteData must contain 4 digit")]
        public void DecodeExplainsEachGameTypeAndRejectsBadCodes(string code, string text)
        {
            Assert.Equal(text, ByteDataParser.Decode(code));
        }

        [Fact]
        public void ParseSplitsTheDigitsIntoGoalsStartPointAndLock()
        {
            BData kill = ByteDataParser.ParseByteData(2531);
            Assert.Equal(BData._GameType.FragGoal, kill.GameType);
            Assert.Equal(50, kill.FragGoal);
            // The goal digit 5 fills both goals: FragGoal holds it times ten, and TimeGoal holds
            // the digit itself.
            Assert.Equal(5, kill.TimeGoal);
            Assert.Equal(3, kill.SpawnPoint);
            Assert.True(kill.LockedByDefault);
            Assert.False(kill.LockedForewer);

            // Lock digit 2 sets LockedForewer instead of LockedByDefault, yet Decode still calls
            // such a level Locked, as the 4002 case shows.
            BData forever = ByteDataParser.ParseByteData(1102);
            Assert.Equal(BData._GameType.SurvivialByTime, forever.GameType);
            Assert.False(forever.LockedByDefault);
            Assert.True(forever.LockedForewer);
        }

        /// <summary>Every digit stays within its list and at or below the clamp's digit; both ends of each list occur.</summary>
        [Fact]
        public void RandomLevelsKeepEveryDigitWithinItsListAndTheClamp()
        {
            UnityEngine.Random.InitState(7);
            var seen = new List<int[]>();
            for (int i = 0; i < 2000; i++)
            {
                int code = ByteDataParser.CreateRandomLevel();
                // Each code is stored ones digit first, so the type digit is code / 1000.
                seen.Add(new[] { code % 10, code / 10 % 10, code / 100 % 10, code / 1000 });
                Assert.NotNull(ByteDataParser.ParseByteData(code));
            }
            Assert.Equal(new[] { 0, 2 }, new[] { seen.Min(d => d[0]), seen.Max(d => d[0]) });
            Assert.Equal(new[] { 0, 9 }, new[] { seen.Min(d => d[1]), seen.Max(d => d[1]) });
            Assert.Equal(new[] { 1, 9 }, new[] { seen.Min(d => d[2]), seen.Max(d => d[2]) });
            Assert.Equal(new[] { 1, 4 }, new[] { seen.Min(d => d[3]), seen.Max(d => d[3]) });

            // The arena's clamp: kill or time goals of at most 200, start points 0..1, never locked.
            var clamped = Enumerable.Range(0, 500).Select(i => ByteDataParser.CreateRandomLevel(2210)).ToList();
            // Against clamp 2210, each digit stays at or below the clamp's matching digit, and the
            // lock digit must be exactly 0.
            Assert.All(clamped, c => Assert.True(c / 1000 <= 2 && c / 100 % 10 <= 2 && c / 10 % 10 <= 1 && c % 10 == 0, c.ToString()));
            Assert.Contains(clamped, c => c / 1000 == 2);
            Assert.Contains(clamped, c => c / 100 % 10 == 2);
        }
    }
}

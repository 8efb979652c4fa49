/*
 * Checks NewPathFinder paths over floors of static boxes whose top is at y = 0, each search
 * starting at the origin with walk, jump-down and jump steps. Finder builds a GameConfig, a floor
 * and the finder. Doors and extra floors are placed before Initialize, which the tests call last.
 * Last reads the destination of a path's final step, which is where a walk ends even when it
 * cannot reach the target.
 */
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    // NewPathFinder on floors of static boxes (2 m columns from the level's left edge), set up by Initialize as
    // GameManager does when a level starts.
    public class PathFinderTests : SceneTest
    {
        [Fact]
        public void ADoorBlocksThePathUntilItIsLiftedOrSwitchedOff()
        {
            var finder = Finder(-4f, 16f);
            var door = new GameObject("Door").AddComponent<DynamicPathFinderObject>();
            door.transform.position = new Vector3(5f, 0f, 0f);
            finder.Initialize();

            // With the door at x = 5 on a floor from -4 to 16, the 2 m columns are -4, -2, 0, 2, 4
            // and 6, so the walk to 10 ends at 4, the last column before the door.
            PathResult blocked = Walk(finder, 10f, 0f);
            Assert.False(blocked.LeadsToTarget);
            Assert.Equal(new Vector3(4f, 0f, 0f), Last(blocked));

            // Raised to y = 3, the door no longer stands in the way, and the path reaches 10.
            door.transform.position = new Vector3(5f, 3f, 0f);
            Assert.Equal(new Vector3(10f, 0f, 0f), Last(Walk(finder, 10f, 0f)));

            door.transform.position = new Vector3(5f, 0f, 0f);
            // Back on the floor but inactive, the door is ignored and the target is reached.
            door.IsActive = false;
            PathResult open = Walk(finder, 10f, 0f);
            Assert.True(open.LeadsToTarget);
            Assert.Equal(new Vector3(10f, 0f, 0f), Last(open));
        }

        [Fact]
        public void NoPathLeadsIntoTheAirOffTheLevelOrAcrossAPit()
        {
            var finder = Finder(-4f, 4f);
            // A second floor from 6 to 16 leaves a pit between 4 and 6.
            Floor(6f, 16f);
            finder.Initialize();

            // A target 5 m up in the air and one at x = 20, beyond both floors, both give no steps
            // at all.
            Assert.Empty(Walk(finder, 2f, 5f).Path);
            Assert.Empty(Walk(finder, 20f, 0f).Path);
            PathResult pit = Walk(finder, 10f, 0f);
            Assert.False(pit.LeadsToTarget);
            Assert.Equal(new Vector3(4f, 0f, 0f), Last(pit));
        }

        [Fact]
        public void ACharacterWalksAFoundPathBackToItsStart()
        {
            var finder = Finder(-4f, 16f);
            finder.Initialize();
            var walker = new GameObject("Walker");
            walker.transform.position = new Vector3(10f, 0f, 0f);
            walker.AddComponent<CharacterRotation>();
            walker.AddComponent<Rigidbody>().useGravity = false;
            Box(walker, new Vector3(0f, 0.5f, 0f), new Vector3(0.5f, 1f, 0.5f), false);
            var movement = walker.AddComponent<CharacterMovement>();
            movement.MoveSpeed = 2f;
            // The walker starts at x = 10 and follows the 0 to 10 path in reverse: 10 m at 2 m/s
            // takes 5 s, inside the 6 s run.
            movement.MoveToPathBack(Walk(finder, 10f, 0f).Path);
            Host.Run(6f);
            Assert.Equal(0f, walker.transform.position.x, 1);
        }

        static NewPathFinder Finder(float floorFrom, float floorTo)
        {
            new GameObject("GameConfig").AddComponent<GameConfig>();
            Floor(floorFrom, floorTo);
            return new GameObject("PathFinder").AddComponent<NewPathFinder>();
        }

        static PathResult Walk(NewPathFinder finder, float x, float y)
        {
            return finder.FindPath(Vector3.zero, new Vector3(x, y, 0f), PathStepType.Walk | PathStepType.JumpDown | PathStepType.Jump);
        }

        static Vector3 Last(PathResult result)
        {
            return result.Path[result.Path.Count - 1].Destination;
        }

        static void Floor(float from, float to)
        {
            var floor = new GameObject("Floor").AddComponent<BoxCollider>();
            // Centred 0.5 below zero with a height of 1, each floor's top lies at y = 0, where the
            // paths run.
            floor.transform.position = new Vector3((from + to) / 2f, -0.5f, 0f);
            floor.size = new Vector3(to - from, 1f, 4f);
        }
    }
}

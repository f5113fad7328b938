/*
 * Holds the block puzzle's pointer-driven tests and the base class they share with the rule tests.
 * BlockTestBase listens to Unity's log from construction to Dispose and fails the test with up to
 * three distinct messages if an error, an exception or a "UnityEvent: no method" message was
 * logged. Take loads LevelScene(1, 2) when no display builder exists, holds the button over a
 * point, sends a pointer down to a tin and steps once, so the new block starts under the pointer.
 * DragAndRelease then moves the pointer, lets go and waits.
 */
using System.Linq;
using Host;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;
using Zenrovan;
using Zenrovan.Collections.InventorySystem;
using Zenrovan.Control;

namespace Game.Tests
{
    /// <summary>Base of the block puzzle's tests: no block or tin is left from an earlier test, and every test runs without an error or a broken event wiring logged.</summary>
    public abstract class BlockTestBase : EngineTest, System.IDisposable
    {
        /// <summary>
        /// Logged messages with their stack traces, appended by Fault while the test runs and
        /// checked in Dispose.
        /// </summary>
        private readonly System.Collections.Generic.List<string> faults = new System.Collections.Generic.List<string>();

        private void Fault(string message, string stack, LogType type)
        {
            // Exceptions and errors are always kept. A message starting with "UnityEvent: no
            // method" is kept whatever its log type.
            if (type == LogType.Exception || type == LogType.Error || message.StartsWith("UnityEvent: no method")) faults.Add(message + stack);
        }

        /// <summary>Every test of the puzzle runs without an error or a broken event wiring logged.</summary>
        public new void Dispose()
        {
            // The handler is removed before base teardown, so nothing logged after this point is
            // gathered. The assertion comes after base.Dispose, so teardown runs even when it
            // fails. Re-declaring IDisposable makes this Dispose the one the interface calls.
            Application.logMessageReceived -= Fault;
            base.Dispose();
            // Distinct and Take(3) keep the failure message short when the same error repeats.
            Assert.True(faults.Count == 0, string.Join("\n----\n", faults.Distinct().Take(3)));
        }

        protected BlockTestBase()
        {
            // Subscribing in the base constructor also catches errors raised while a derived
            // constructor loads its scene.
            Application.logMessageReceived += Fault;
        }
    }

    /// <summary>The block puzzle of a level: tins, blocks, dragging, snapping, placing, dismissal and rewind (03).</summary>
    public class BlockTests : BlockTestBase
    {
        /// <summary>
        /// Reads the inventory from the scene's display builder; the "as" cast gives null if that
        /// member is not an Inventory.
        /// </summary>
        private static Inventory Blocks() { return Object.FindObjectOfType<SamsaraInventoryDisplayBuilder>().Get("inventory") as Inventory; }
        /// <summary>
        /// The key on a tin's InventoryAccessor is the block kind whose count the inventory keeps.
        /// </summary>
        private static Key Kind(int tin) { return (Key)BlockButtonController.AllControllers[tin].GetComponent<InventoryAccessor>().Get("key"); }
        /// <summary>
        /// Converts a world point at z = 0 to screen coordinates through the main camera, for use
        /// as a mouse position.
        /// </summary>
        private static Vector3 Screen(float x, float y) { return Camera.main.WorldToScreenPoint(new Vector3(x, y, 0f)); }

        /// <summary>Loads a level, holds the pointer over (x, y) and presses it on a tin: the block comes under the pointer.</summary>
        private static BlockController Take(int tin, float x, float y)
        {
            // The level loads only when no display builder exists, so a test that loaded another
            // level, or a second Take, keeps the current scene.
            if (Object.FindObjectOfType<SamsaraInventoryDisplayBuilder>() == null) { Load(GameScenes.LevelScene(1, 2)); StandIn.Step(); }
            Input.SetMousePosition(Screen(x, y));
            // The button is held before the pointer down so the block starts out dragged.
            // LastOrDefault gives the newest block, or null when there are no blocks.
            Input.SetButton("Fire1", true);
            ExecuteEvents.Execute(BlockButtonController.AllControllers[tin].gameObject, new PointerEventData(EventSystem.current), ExecuteEvents.pointerDownHandler);
            StandIn.Step();
            return BlockController.AllBlockControllers.LastOrDefault();
        }

        [Fact]
        public void PressingATinTakesABlockUnderThePointer()
        {
            // Kind 0 starts at 2 and kind 1 at 1 in this level, so after taking from tin 0 both
            // read 1.
            BlockController block = Take(0, 3f, 3.13f);
            Assert.Equal(1, Blocks().GetCount(Kind(0)));
            Assert.Equal(1, Blocks().GetCount(Kind(1)));
            Assert.True(block.IsSelected);
            Assert.True(block.GetComponent<DragableSnapping>().Selected);
            Assert.Equal(new Vector3(3f, 3.13f, 0f), block.transform.position);
            Assert.Same(block.gameObject, EventSystem.current.currentSelectedGameObject);
        }
    
        /// <summary>Moves the held block's pointer to (x, y) and lets go; then runs the given seconds.</summary>
        private static void DragAndRelease(float x, float y, float seconds)
        {
            Input.SetMousePosition(Screen(x, y));
            StandIn.Step();
            Input.SetButton("Fire1", false);
            // Converts seconds to steps at 60 per second plus one: 1 s gives 61 steps and 3.5 s
            // gives 211.
            StandIn.Step((int)(seconds * 60) + 1);
        }

        [Fact]
        public void ABlockDroppedOnTheGridSnapsToACellAndIsPutDown()
        {
            BlockController block = Take(0, 3f, 3.13f);
            DragAndRelease(5.3f, 4.8f, 1f);
            // Released at (5.3, 4.8), the block snaps to (5, 5.13) and stays selected with its
            // error marker on. After 130 more steps it is put down: deselected, no longer
            // kinematic and on the Block sorting layer.
            Assert.Equal(new Vector3(5f, 5.13f, 0f), block.transform.position);
            Assert.True(block.IsSelected);
            Assert.True(block.OriginalErrorState.activeSelf);
            StandIn.Step(130);
            Assert.False(block.IsSelected);
            Assert.False(block.GetComponent<Rigidbody2D>().isKinematic);
            Assert.Equal("Block", block.BlockRenderer.sortingLayerName);
            Assert.Equal(1, Blocks().GetCount(Kind(0)));
        }

        [Fact]
        public void ABlockDroppedOffTheGridGoesBackToItsTin()
        {
            BlockController block = Take(0, 3f, 3.13f);
            DragAndRelease(3f, -12f, 3.5f);
            // UnityEngine.Object's == reports a destroyed object as null even though the reference
            // remains. Kind 0 goes back from 1 to 2.
            Assert.True(block == null);
            Assert.DoesNotContain(block, BlockController.AllBlockControllers);
            Assert.Equal(2, Blocks().GetCount(Kind(0)));
        }

        [Fact]
        public void ABlockOverAnotherShowsRedAndDroppedThereGoesBackToItsTin()
        {
            // With the first block on (5, 5.13), the second one's error particles turn red over it
            // and white again over the free cell at (7, 5.13).
            BlockController first = Take(0, 5f, 5.13f);
            DragAndRelease(5f, 5.13f, 3.5f);
            BlockController second = Take(0, 3f, 3.13f);
            Input.SetMousePosition(Screen(5f, 5.13f));
            StandIn.Step(3);
            ParticleSystem marker = second.OriginalErrorState.GetComponent<ParticleSystem>();
            Assert.Equal(Color.red, marker.colorOverLifetime.color.color);
            Input.SetMousePosition(Screen(7f, 5.13f));
            StandIn.Step(3);
            Assert.Equal(Color.white, marker.colorOverLifetime.color.color);
            // Dropping on the occupied cell destroys the second block and leaves the first in
            // place. Kind 0 ends at 1: 2 at start, two taken, one returned.
            DragAndRelease(5f, 5.13f, 3.5f);
            Assert.True(second == null);
            Assert.NotNull(first);
            Assert.Equal(new Vector3(5f, 5.13f, 0f), first.transform.position);
            Assert.Equal(1, Blocks().GetCount(Kind(0)));
        }

        [Fact]
        public void AFlungBlockGoesBackToItsTin()
        {
            BlockController block = Take(0, 3f, 3.13f);
            // Simulates a fling without pointer motion: the block is moved off the grid between
            // begin and end drag, with its snap target cleared.
            block.OnBeginDrag();
            block.transform.position = new Vector3(3f, -12f, 0f);
            block.GetComponent<DragableSnapping>().SnappedObject = null;
            block.OnEndDrag();
            StandIn.Step(30);
            Assert.True(block == null);
            Assert.Equal(2, Blocks().GetCount(Kind(0)));
        }

        [Fact]
        public void TheLastBlockOfAKindEmptiesItsTinAndTheNextTinIsOffered()
        {
            Take(1, 3f, 3.13f);
            Assert.Equal(0, Blocks().GetCount(Kind(1)));
            Assert.True(BlockButtonController.AllControllers[1].IsEmpty());
            // With tin 1 empty, each variant of the query must return tin 0.
            Assert.Same(BlockButtonController.AllControllers[0], BlockButtonController.GetNextAvailableBlockButton(true, true));
            Assert.Same(BlockButtonController.AllControllers[0], BlockButtonController.GetNextAvailableBlockButton(true, false, true));
            typeof(BlockButtonController).GetField("currentIndex", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).SetValue(null, 3); // left by a level with four tins
            // Index 3 lies past this level's two tins, and the search must still land on tin 0.
            Assert.Same(BlockButtonController.AllControllers[0], BlockButtonController.GetNextAvailableBlockButton(true, true, true));
        }

        [Fact]
        public void TutorialStepsRefuseTins()
        {
            Load(GameScenes.LevelScene(1, 1));
            StandIn.Step();
            // At step C1L1_3, tin 1 must give no block and keep its display hidden, while tin 0
            // gives one.
            GameScenes.Tutorials.SetTutorialStep(TutorialData.TutorialStepName.C1L1_3);
            Take(1, 3f, 3.13f);
            Assert.Empty(BlockController.AllBlockControllers);
            Take(0, 3f, 3.13f);
            Assert.Single(BlockController.AllBlockControllers);
            Assert.False(BlockButtonController.AllControllers[1].transform.Find("Display").gameObject.activeSelf);
        }

        [Fact]
        public void ALockedBlockRewindsToItsRecordedPlace()
        {
            BlockController block = Take(0, 3f, 3.13f);
            DragAndRelease(5f, 5.13f, 3.5f);
            // Lock deselects the placed block. After PreRewind, a move to (-7, 2) is undone by
            // Rewind, which restores (5, 5.13) and reactivates the Events child.
            block.Lock();
            Assert.False(block.IsSelected);
            block.PreRewind();
            block.transform.position = new Vector3(-7f, 2f, 0f);
            block.Rewind();
            Assert.Equal(new Vector3(5f, 5.13f, 0f), block.transform.position);
            Assert.True(block.transform.Find("Events").gameObject.activeSelf);
        }

        [Fact]
        public void TinsNavigateUpAndDownInACircle()
        {
            Take(0, 3f, 3.13f);
            UnityEngine.UI.Selectable first = BlockButtonController.AllControllers[0], second = BlockButtonController.AllControllers[1];
            // With two tins, both up and down from one lead to the other.
            Assert.Same(second, first.navigation.selectOnUp);
            Assert.Same(second, first.navigation.selectOnDown);
            Assert.Same(first, second.navigation.selectOnUp);

            Key kept = Kind(0), extra = ScriptableObject.CreateInstance<Key>();
            extra.name = "Extra";
            Blocks().Add(extra, 1); // a third kind, with no place for its tin
            Blocks().Empty();
            StandIn.Step();
            Blocks().Add(kept, 1);
            // The controllers are read again because emptying the inventory removes the tin
            // objects (see the rule tests). The two tins must still point at each other.
            first = BlockButtonController.AllControllers[0];
            second = BlockButtonController.AllControllers[1];
            Assert.Equal((second, second, first), (first.navigation.selectOnUp, first.navigation.selectOnDown, second.navigation.selectOnUp));
        }

        [Fact]
        public void TheInventoryComesBackFromItsSave()
        {
            Take(0, 3f, 3.13f);
            // The live inventory is destroyed and PlayerPrefs reloaded. A fresh Inventory named
            // Blocks, with emptyOnEnable off, must come back with 2 entries: kind 0 at 1, and kind
            // 1 as entity 1.
            Object.DestroyImmediate(Blocks());
            PlayerPrefs.Reload();
            Inventory loaded = null;
            StandIn.Build(() =>
            {
                loaded = ScriptableObject.CreateInstance<Inventory>().Set("emptyOnEnable", false);
                loaded.name = "Blocks";
            });
            Assert.Equal(2, loaded.Count);
            Assert.Equal(1, loaded.GetCount(Kind(0)));
            Assert.Same(Kind(1), loaded.GetEntity(1));
        }

        [Fact]
        public void AHeldBlocksMirroredHalfFollowsItBelowTheMirrorLine()
        {
            BlockController block = Take(0, 5f, 5.13f);
            block.RotateBlock(true);
            StandIn.Step(20);
            Transform mirror = block.MirrorTransform.transform;
            // Held at (5, 5.13) and rotated, the mirror copy sits at (5, -5.13), reflected across
            // y = 0. It turns to 90 degrees within 20 steps and draws on the Character layer while
            // held.
            Assert.True(new Vector3(5f, -5.13f, 0f) == mirror.position);
            Assert.Equal(90f, mirror.eulerAngles.z, 1);
            Assert.Equal("Character", block.MirroredRenderer.sortingLayerName);
            block.OnMirrorExited();
            Assert.False(mirror.gameObject.activeSelf);
            block.OnMirrorEntered();
            Assert.True(mirror.gameObject.activeSelf);
            Assert.True(block.GetComponent<Animator>().GetBool("MirrorBlockFadeIn"));
            DragAndRelease(5f, 5.13f, 3.5f);
            // Once placed, the mirror body is no longer kinematic, MirrorTransform is disabled and
            // the mirrored renderer moves to BlockMirrored.
            Assert.False(mirror.GetComponent<Rigidbody2D>().isKinematic);
            Assert.False(block.MirrorTransform.enabled);
            Assert.Equal("BlockMirrored", block.MirroredRenderer.sortingLayerName);
        }

        [Fact]
        public void PlacedBlocksKnockingTogetherSoundByTheirForce()
        {
            BlockController first = Take(0, 5f, 5.13f);
            DragAndRelease(5f, 5.13f, 3.5f);
            BlockController second = Take(0, 9f, 5.13f);
            DragAndRelease(9f, 5.13f, 3.5f);
            Rigidbody2D body = second.GetComponent<Rigidbody2D>();
            // The second block is thrown leftward at 6 units per second from (7, 5.13) into the
            // first at (5, 5.13). One step later some AudioSource must have volume 0.6.
            body.velocity = new Vector2(-6f, 0f);
            body.position = new Vector2(7f, 5.13f);
            StandIn.Step();
            Assert.Contains(Object.FindObjectsOfType<AudioSource>(), s => Mathf.Approximately(s.volume, 0.6f));
        }

        [Fact]
        public void TakingAnotherBlockPutsTheHeldOneDown()
        {
            BlockController first = Take(0, 3f, 3.13f);
            DragAndRelease(5f, 5.13f, 1f);
            BlockController second = Take(0, 3f, 3.13f);
            // Taking again deselects the first block where it was dropped, after only 1 s of
            // waiting. Kind 0 reaches 0: 2 at start, two taken.
            Assert.False(first.IsSelected);
            Assert.True(second.IsSelected);
            Assert.Equal(new Vector3(5f, 5.13f, 0f), first.transform.position);
            Assert.Equal(0, Blocks().GetCount(Kind(0)));
        }
    }
}

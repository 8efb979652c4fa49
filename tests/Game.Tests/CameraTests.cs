/*
 * Drives SpringCamera through a level from FlowScenes.StartLevel that gets a cinematics rig and a
 * look trigger added. The camera follows Sellerio, turns to the triggered machine with cinematics
 * shown, then comes back. Each test calls Start first, which fills the camera and sellerio fields
 * the asserts read. The constructor loads the Profile and names layer 8 GUI3, the layer the skip
 * button is put on.
 */
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class CameraTests : SceneTest
    {
        /// <summary>
        /// Both are read from GameManager.Instance once the level has started, so they are null
        /// before Start.
        /// </summary>
        SpringCamera camera;
        Sellerio sellerio;

        public CameraTests()
        {
            Profile.Load();
            Host.SetLayer(8, "GUI3");
        }

        // A level whose camera has the cinematics stripes and skip button, and a trigger on Sellerio's way that shows
        // a machine for `look` seconds with cinematics on.
        void Start(float look)
        {
            // The callback runs while the level is built; only after it returns are the active
            // camera and Sellerio taken from GameManager.
            FlowScenes.StartLevel(0, level =>
            {
                var cam = GameObject.Find("Main Camera");
                var cinematics = Child<CinematicsCamera>(cam.transform, "Cinematics");
                cinematics.gameObject.AddComponent<CinematicsStripes>();
                Child<Transform>(cinematics, "TopStripe");
                Child<Transform>(cinematics, "BottomStripe");
                var skip = Child<GUIButtonSkipCinematics>(cam.transform, "Skip");
                skip.gameObject.layer = 8;
                // The kinematic body keeps the button from falling away from the camera, and its
                // trigger box is what the tap in the skip test lands on.
                skip.GetComponent<Rigidbody>().isKinematic = true;
                skip.gameObject.AddComponent<AudioSource>();
                skip.gameObject.AddComponent<BoxCollider>().isTrigger = true;
                skip.transform.localPosition = new Vector3(0f, 0f, 2f);
                // The two point at each other: the button ends the cinematics, and the cinematics
                // camera shows and hides the button.
                skip.CinematicsCamera = cinematics;
                cinematics.SkipButton = skip.gameObject;

                var machine = new GameObject("Machine").AddComponent<DummyTriggerable>();
                machine.transform.position = new Vector3(8f, 3f, 0f);
                // The trigger stands at x 3 with its area one unit up, so moving Sellerio to x 3
                // sets the machine to state 1 and looks at it for `look` seconds with cinematics
                // on.
                var trigger = new GameObject("LookTrigger").AddComponent<CharacterTrigger>();
                trigger.transform.position = new Vector3(3f, 0f, 0f);
                trigger.TriggerCollider = Child<TriggerHelper>(trigger, "Area");
                trigger.TriggerCollider.gameObject.AddComponent<BoxCollider>().isTrigger = true;
                trigger.TriggerCollider.transform.localPosition = Vector3.up;
                trigger.Targets = new Triggerable[] { machine };
                trigger.Durations = new[] { look };
                trigger.DefaultTriggerCommand = Trigger.TriggerCommand.Set;
                trigger.TriggerState = 1;
                trigger.LookOnTrigger = true;
                trigger.Cinematics = true;
            });
            camera = GameManager.Instance.ActiveCamera;
            sellerio = GameManager.Instance.ActiveSellerio;
        }

        [Fact]
        public void CameraFollowsSellerioShowsTheTriggeredMachineAndComesBack()
        {
            // At x 1.5 Sellerio is short of the trigger, so after 2 s the camera is only following
            // him. At x 3 cinematics start within 0.2 s, the camera turns to the machine for the 1
            // s look, and 3 s later it is back on him at x 3 with cinematics off.
            Start(1f);
            sellerio.transform.position = new Vector3(1.5f, 0f, 0f);
            Host.Run(2f);
            Assert.Equal(1.5f, camera.transform.position.x, 1);

            sellerio.transform.position = new Vector3(3f, 0f, 0f);
            Host.Run(0.2f);
            Assert.True(GameManager.Instance.CinematicsDisplayed);
            Host.Run(1.5f);
            Assert.Equal("Machine", camera.TempTarget.name);
            Assert.Equal(1, Object.FindObjectOfType<DummyTriggerable>().TriggerState);

            Host.Run(3f);
            Assert.Null(camera.TempTarget);
            Assert.False(GameManager.Instance.CinematicsDisplayed);
            Assert.Equal(3f, camera.transform.position.x, 1);
        }

        [Fact]
        public void LookTriggerCutShortByAnotherCameraTargetGivesSellerioBackHisControl()
        {
            Start(1f);
            // Sellerio's control is blocked for the look; a FocusCamera on him then replaces the
            // machine as target, and the test expects the block to be lifted even though the look
            // ended this way.
            GameObject.Find("LookTrigger").GetComponent<CharacterTrigger>().DisableSellerioDuringLook = true;
            sellerio.transform.position = new Vector3(3f, 0f, 0f);
            Host.Run(0.2f);
            Assert.True(sellerio.BlockControlByTrigger);

            GameManager.Instance.FocusCamera(sellerio.gameObject, 0.5f);
            Host.Run(3f);
            Assert.Null(camera.TempTarget);
            Assert.False(sellerio.BlockControlByTrigger);
        }

        [Fact]
        public void SkipButtonAppearsAfterTheBlockTimeAndEndsTheCinematics()
        {
            // A 30 s look keeps cinematics on long enough to see the skip button: hidden at 0.5 s,
            // shown by 2 s. The tap then ends cinematics, clears TempTarget and hides the button
            // again.
            Start(30f);
            sellerio.transform.position = new Vector3(3f, 0f, 0f);
            Host.Run(0.5f);
            var skip = Object.FindObjectOfType<CinematicsCamera>().SkipButton;
            Assert.False(skip.activeSelf);

            Host.Run(1.5f);
            Assert.True(skip.activeSelf);
            Host.Tap(400f, 240f);
            Host.Run(0.2f);
            Assert.False(GameManager.Instance.CinematicsDisplayed);
            Assert.Null(camera.TempTarget);
            Assert.False(skip.activeSelf);
        }
    }
}

/*
 * Tests the framework's rendering, particle, recording, LOD, networking, mesh and small behaviour
 * components. Each test builds its objects inside StandIn.Build and writes their serialized fields
 * by name through Set. It then advances frames with StandIn.Step, which the timing assertions
 * treat as 1/60 s unless a step length is given. Results are checked on transforms, materials,
 * particle systems, PlayerPrefs, captured log messages or mesh data. The SmartMesh tests build
 * meshes whose UVs copy each vertex's x and y, so split, merge and extrude can be checked for
 * keeping UVs tied to positions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Host;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Networking;
using UnityStandardAssets.CrossPlatformInput;
using Xunit;
using Zenrovan;
using Zenrovan.Collections;
using Zenrovan.LOD;
using Zenrovan.Networking;
using Zenrovan.Particles;
using Zenrovan.Recording;
using Zenrovan.Rendering;
using Zenrovan.Rendering.Meshes;
using Zenrovan.UserInput;
using Zenrovan.Utility;

namespace Game.Tests
{
    /// <summary>The framework's rendering, particle, LOD, recording, networking and small utility components (13.1-13.24; 13.4, 13.18, 13.20 and 13.23 are in FrameworkJobTests).</summary>
    public class RenderingMiscTests : EngineTest
    {
        /// <summary>
        /// Vector3 == compares within a small tolerance rather than exactly; the message prints
        /// both values. Vector2 arguments convert implicitly with z set to 0.
        /// </summary>
        private static void Same(Vector3 expected, Vector3 actual) { Assert.True(expected == actual, expected + " != " + actual); }
        /// <summary>
        /// Each call returns a new material, so no two components share colour or texture state.
        /// </summary>
        private static Material NewMaterial() { return new Material(Shader.Find("Standard")); }
        /// <summary>
        /// The returned list collects only messages logged after this call, so a test calls it just
        /// before the code whose log lines it searches for.
        /// </summary>
        private static List<string> Logs()
        {
            var logs = new List<string>();
            Application.logMessageReceived += (message, trace, type) => logs.Add(message);
            return logs;
        }

        private static ComponentSnapshot.SnapshotState Snapshot(Component component) { return new ComponentSnapshot.SnapshotState().Set("component", component); }
        /// <summary>
        /// The interval is the time in seconds between states taken for that component; 0 takes one
        /// every frame.
        /// </summary>
        private static Recorder.RecordingState Recording(Component component, float interval) { return new Recorder.RecordingState().Set("component", component).Set("recordingInterval", interval); }

        [Fact]
        public void SnapshotRewindsTheTransformAndBothBodiesToTheRecordedState()
        {
            ComponentSnapshot snapshot = null;
            Transform block = null;
            Rigidbody body = null;
            Rigidbody2D character = null;
            StandIn.Build(() =>
            {
                block = new GameObject("Block").transform;
                block.localPosition = new Vector3(1, 2, 3);
                block.localScale = Vector3.one * 2;
                body = new GameObject("Body").AddComponent<Rigidbody>();
                body.mass = 3;
                body.useGravity = false;
                character = new GameObject("Character").AddComponent<Rigidbody2D>();
                character.position = new Vector2(4, 5);
                character.rotation = 30;
                snapshot = block.gameObject.AddComponent<ComponentSnapshot>().Set("snapshotStates", new[] { Snapshot(block), Snapshot(body), Snapshot(character) });
            });
            // Captures the values set in Build; everything changed below must come back from this
            // capture.
            snapshot.Record();
            block.localPosition = Vector3.zero;
            block.localRotation = Quaternion.Euler(0, 90, 0);
            block.localScale = Vector3.one;
            body.mass = 1;
            body.useGravity = true;
            // The velocities are changed even though they were zero when recorded; Rewind must put
            // them back to zero too.
            body.velocity = Vector3.up;
            character.position = Vector2.zero;
            character.rotation = 0;
            character.velocity = Vector2.right;
            character.angularVelocity = 5;
            snapshot.Rewind();
            Same(new Vector3(1, 2, 3), block.localPosition);
            // The rotation was identity at record time, so the 90 degree turn must be undone.
            Assert.True(Quaternion.identity == block.localRotation);
            Same(Vector3.one * 2, block.localScale);
            Assert.Equal(3, body.mass);
            Assert.False(body.useGravity);
            Same(Vector3.zero, body.velocity);
            Same(new Vector2(4, 5), character.position);
            // The 2D rotation is compared to 3 decimal places because it comes back as a float
            // angle.
            Assert.Equal(30, character.rotation, 3);
            Same(Vector2.zero, character.velocity);
            Assert.Equal(0, character.angularVelocity);
        }

        [Fact]
        public void RecorderTakesAStateEachIntervalAndSavesThemUnderItsKey()
        {
            Recorder recorder = null;
            Transform mover = null;
            StandIn.Build(() =>
            {
                mover = new GameObject("Mover").transform;
                Rigidbody2D body = new GameObject("Body").AddComponent<Rigidbody2D>();
                recorder = mover.gameObject.AddComponent<Recorder>().Set("recordingStates", new[] { Recording(mover, 0.1f), Recording(body, 0.1f) });
            });
            // 60 steps is one second. At 0.1 s per state, each of the two entries records about 7
            // to 10 times, giving 14 to 20 records, half of them Rigidbody2DRecord.
            StandIn.Step(60);
            // recordedStates is private, so it is read by name. The same list object is compared
            // after the pause.
            var records = (List<IRecord>)recorder.Get("recordedStates");
            Assert.InRange(records.Count, 14, 20);
            Assert.Equal(records.Count / 2, records.OfType<Rigidbody2DRecord>().Count());
            // While paused, 30 more frames add no records.
            recorder.Pause();
            StandIn.Step(30);
            Assert.Equal(records.Count, ((List<IRecord>)recorder.Get("recordedStates")).Count);
            recorder.Save("Run");
            // Save stores the recording in PlayerPrefs under the given key with "Recording" in
            // front of it.
            Assert.True(PlayerPrefs.HasKey("RecordingRun"));
            // Stop discards everything recorded so far.
            recorder.Stop();
            Assert.Empty((List<IRecord>)recorder.Get("recordedStates"));
        }

        [Fact]
        public void PlaybackLoadsASavedRecordingAndPlaysItInOrder()
        {
            Recorder recorder = null;
            RecordingPlayback playback = null;
            Transform mover = null;
            StandIn.Build(() =>
            {
                mover = new GameObject("Mover").transform;
                // An interval of 0 records the mover's state on every frame.
                recorder = mover.gameObject.AddComponent<Recorder>().Set("recordingStates", new[] { Recording(mover, 0f) });
                playback = new GameObject("Ghost").AddComponent<RecordingPlayback>();
            });
            // Moves the mover to x = 1, 2 … 30 for one frame each, so the recording holds those 30
            // positions in order.
            for (int i = 1; i <= 30; i++)
            {
                mover.position = new Vector3(i, 0, 0);
                StandIn.Step();
            }
            recorder.Save("Run");
            playback.Load("Run");
            playback.Play();
            // After 10 frames of playback the ghost is near x = 10; the range allows the first
            // frame to be counted one way or the other.
            StandIn.Step(10);
            Assert.InRange(playback.transform.position.x, 8, 11);
            // After 40 frames in all, the playback has run past its end and rests on the last
            // recorded position, 30.
            StandIn.Step(30);
            Assert.Equal(30, playback.transform.position.x);
        }

        [Fact]
        public void RecordingRefusesComponentsItCannotRecordAndKeysItDoesNotHave()
        {
            List<string> logs = Logs();
            StandIn.Build(() =>
            {
                var go = new GameObject("Crate");
                // A BoxCollider has no record type, which must produce a "not supported" log
                // rather than an exception.
                go.AddComponent<Recorder>().Set("recordingStates", new[] { Recording(go.AddComponent<BoxCollider>(), 0f) });
                // Loading a key that was never saved logs the full prefixed key, RecordingMissing.
                go.AddComponent<RecordingPlayback>().Load("Missing");
            });
            // One step so the components' start code runs and writes its logs.
            StandIn.Step();
            Assert.Contains(logs, l => l.Contains("is not supported for recording"));
            Assert.Contains(logs, l => l.Contains("Key RecordingMissing does not exist"));
        }

        [Fact]
        public void PaletteSetsTheStartColour()
        {
            ParticleSystem system = null;
            SelreTor.ParticleSystemExtension palette = null;
            StandIn.Build(() =>
            {
                system = new GameObject("Sparks").AddComponent<ParticleSystem>();
                palette = system.gameObject.AddComponent<SelreTor.ParticleSystemExtension>();
                palette.colors = new[] { Color.red, Color.blue };
            });
            // Index 1 in the palette selects blue as the start colour.
            palette.ChangeColor(1);
            Assert.Equal(Color.blue, system.main.startColor.color);
        }

        [Fact]
        public void MeshParticlesLiveTheirOwnLifetimeAndAreCompacted()
        {
            ParticleSystem system = null;
            ParticlesMeshRenderer chunks = null;
            StandIn.Build(() =>
            {
                var go = new GameObject("Chunks");
                // Play on awake is off and the start lifetime is 1, so the component's own changes
                // to the system can be seen.
                system = go.AddComponent<ParticleSystem>().Set("m_PlayOnAwake", false).Set("m_StartLifetime", new ParticleSystem.MinMaxCurve(1f));
                go.AddComponent<ParticleSystemRenderer>().sharedMaterial = NewMaterial();
                chunks = go.AddComponent<ParticlesMeshRenderer>();
            });
            // The component switches off the system's renderer and raises startLifetime to 100.
            Assert.False(system.GetComponent<ParticleSystemRenderer>().enabled);
            Assert.Equal(100, system.main.startLifetime.constant);
            chunks.Emit(Vector3.one, Quaternion.identity, new Mesh());
            // The single Emit and the array Emit each add one particle, giving two.
            chunks.Emit(new[] { Vector3.zero }, new[] { Quaternion.identity }, new[] { new Mesh() });
            Assert.Equal(2, system.particleCount);
            // Removal shows in particleCount only after a frame has stepped.
            chunks.Remove(0);
            StandIn.Step();
            Assert.Equal(1, system.particleCount);
            // The remaining particle is gone within 70 more frames, well under the system's
            // lifetime of 100.
            StandIn.Step(70);
            Assert.Equal(0, system.particleCount);
            // Position, rotation and mesh arrays of different lengths (1, 1 and 2) make Emit
            // throw.
            Assert.Throws<Exception>(() => chunks.Emit(new[] { Vector3.zero }, new[] { Quaternion.identity }, new[] { new Mesh(), new Mesh() }));
        }

        [Fact]
        public void ParticleSpeedFollowsThePlayersSpeedWithinItsRange()
        {
            RigidbodyExtension player = null;
            ParticleSystem wind = null;
            StandIn.Build(() =>
            {
                player = new GameObject("Player").AddComponent<RigidbodyExtension>();
                player.gameObject.tag = "Player";
                wind = new GameObject("Wind").AddComponent<ParticleSystem>();
                wind.gameObject.AddComponent<SpeedEffect>().Set("autoTargetPlayer", true).Set("maxSpeed", 10f).Set("minParticleSpeed", 1f).Set("maxParticleSpeed", 3f).Set("matchDirectionWithVelocity", true);
            });
            player.RigidBody.velocity = new Vector3(5, 0, 0);
            // Three steps give the effect time to find the object tagged Player and apply its
            // speed.
            StandIn.Step(3);
            // Speed 5 is half of maxSpeed 10; halfway between 1 and 3 gives a particle speed of 2.
            Assert.Equal(2, wind.main.startSpeed.constant, 3);
            // With matchDirectionWithVelocity the emitter points along the +x velocity.
            Same(Vector3.right, wind.transform.forward);
            player.RigidBody.velocity = new Vector3(0, 0, 50);
            StandIn.Step(3);
            // Speed 50 is beyond maxSpeed, so the particle speed is capped at maxParticleSpeed, 3.
            Assert.Equal(3, wind.main.startSpeed.constant, 3);
        }

        /// <summary>
        /// Each band gets its own new UnityEvents, so the tests can add listeners to them.
        /// </summary>
        private static LODKeyLevel Level(string key, float min, float max)
        {
            return new LODKeyLevel { key = key, minDistance = min, maxDistance = max, onLevelEnter = new UnityEvent(), onLevelExit = new UnityEvent() };
        }

        /// <summary>
        /// The controller measures each band against the distance from its own position to viewer.
        /// </summary>
        private static LODController Lod(Transform viewer, params LODKeyLevel[] levels)
        {
            return new GameObject("Tree").AddComponent<LODController>().Set("target", viewer).Set("detailLevels", levels);
        }

        [Fact]
        public void DistanceBandsFireOnceOnEnteringAndLeaving()
        {
            LODKeyLevel near = Level("Near", 0, 10);
            LODController lod = null;
            Transform viewer = null;
            StandIn.Build(() =>
            {
                viewer = new GameObject("Viewer").transform;
                lod = Lod(viewer, near);
            });
            var log = new List<string>();
            near.onLevelEnter.AddListener(() => log.Add("enter"));
            near.onLevelExit.AddListener(() => log.Add("exit"));
            near.OnEnter += () => log.Add("OnEnter");
            // At distance 10 the viewer is inside the band [0, 10], so entering fires the
            // UnityEvent and then OnEnter.
            viewer.position = new Vector3(10, 0, 0);
            StandIn.Step(2);
            // At 10.5 the viewer is outside, so exit fires once. The second frame of each pair
            // adds nothing, because a band fires only when its state changes.
            viewer.position = new Vector3(10.5f, 0, 0);
            StandIn.Step(2);
            Assert.Equal(new[] { "enter", "OnEnter", "exit" }, log);
            // Disabling and re-enabling the controller makes the next frame report the viewer's
            // current side again: exactly one more "exit", for four entries in total.
            lod.enabled = false;
            lod.enabled = true;
            StandIn.Step();
            Assert.Equal("exit", log.Last());
            Assert.Equal(4, log.Count);
            // GetLOD returns the band instance that was passed in, looked up by its key.
            Assert.Same(near, lod.GetLOD("Near"));
        }

        [Fact]
        public void KeyedLevelRelaysToItsListeners()
        {
            // A unique key keeps this listener apart from any listener registered under the same
            // key by another test.
            string key = "Grove" + Guid.NewGuid();
            LODKeyLevel level = Level(key, 0, 5);
            LODKeyLevelListener listener = null;
            StandIn.Build(() =>
            {
                listener = new GameObject("Grove").AddComponent<LODKeyLevelListener>().Set("key", key).Set("onLevelEnter", new UnityEvent()).Set("onLevelExit", new UnityEvent());
                Lod(new GameObject("Viewer").transform, level);
            });
            int entered = 0, ownEvents = 0;
            listener.onLevelEnter.AddListener(() => entered++);
            level.OnEnter += () => ownEvents++;
            // The viewer sits at the origin, inside [0, 5], so the first frame raises one entry on
            // both the listener and the level.
            StandIn.Step();
            Assert.Equal(1, entered);
            Assert.Equal(1, ownEvents);

            // A destroyed listener leaves the registry and hears no later entry.
            UnityEngine.Object.Destroy(listener.gameObject);
            // Destroy takes effect at the end of the frame, so a step is needed before the level
            // is reset.
            StandIn.Step();
            // Reset makes the level enter again: its own event count reaches 2, while the
            // destroyed listener's count stays at 1.
            level.Reset();
            StandIn.Step();
            Assert.Equal((1, 2), (entered, ownEvents));
        }

        [Fact]
        public void NetworkCopiesKeepComponentsOnlyForTheirRole()
        {
            var kept = new Dictionary<string, Component>();
            var controls = new List<NetworkComponentControl>();
            StandIn.Build(() =>
            {
                foreach (string name in new[] { "LocalPlayer", "RemotePlayer", "Server", "Client" })
                {
                    var go = new GameObject(name);
                    kept[name] = go.AddComponent<BoxCollider>();
                    // Objects named with "Player" use LOCAL_ONLY; the server and client objects
                    // use SERVER_ONLY.
                    NetworkComponentControl.NetworkMode mode = name.EndsWith("Player") ? NetworkComponentControl.NetworkMode.LOCAL_ONLY : NetworkComponentControl.NetworkMode.SERVER_ONLY;
                    controls.Add(go.AddComponent<NetworkComponentControl>().Set("removeComponents", new[] { kept[name] }).Set("mode", mode));
                }
            });
            // Only the first object is made the local player and only the third is made the
            // server; the other two keep their default roles.
            controls[0].isLocalPlayer = true;
            controls[2].isServer = true;
            StandIn.Step(2);
            // A destroyed Component converts to false. The collider survives only where the
            // object's role matches its mode.
            Assert.True(kept["LocalPlayer"]);
            Assert.False(kept["RemotePlayer"]);
            Assert.True(kept["Server"]);
            Assert.False(kept["Client"]);
            // OnSerialize writes no state and returns false even for the initial call.
            Assert.False(controls[0].OnSerialize(new NetworkWriter(), true));
        }

        [Fact]
        public void TextureScrollsAgainstTheBodysMotion()
        {
            Rigidbody car = null;
            AntiMovementTexture scroll = null;
            StandIn.Build(() =>
            {
                car = new GameObject("Car").AddComponent<Rigidbody>();
                var road = new GameObject("Road");
                road.AddComponent<MeshRenderer>().sharedMaterial = NewMaterial();
                scroll = road.AddComponent<AntiMovementTexture>().Set("targetRigidbody", car).Set("axisToMove", new AxisToggle { x = true, z = true }).Set("multiplier", Vector3.one);
            });
            car.velocity = new Vector3(6, 0, 12);
            // One step of 0.5 s at velocity (6, 0, 12) is a move of (3, 0, 6). Negated, with x
            // driving the texture x and z driving the texture y, this gives an offset of (-3, -6).
            StandIn.Step(1, 0.5f);
            Material material = scroll.GetComponent<Renderer>().material;
            Same(new Vector2(-3, -6), material.mainTextureOffset);
            // With the axes swapped, the next 0.5 s adds (-6, -3), so the offset becomes (-9, -9).
            scroll.Set("switchYXAxis", true);
            StandIn.Step(1, 0.5f);
            Same(new Vector2(-9, -9), material.mainTextureOffset);
        }

        [Fact]
        public void MaterialIsChosenByDeviceMemory()
        {
            Material high = NewMaterial(), medium = NewMaterial(), low = NewMaterial();
            // The cases test each boundary: 1600 and up picks high, 800 to 1599 picks medium, and
            // below 800 picks low.
            foreach (var (memory, expected) in new[] { (1600, high), (1599, medium), (800, medium), (799, low) })
            {
                // Set before Build, because the material is chosen as the component starts.
                SystemInfo.SetSystemMemorySize(memory);
                MeshRenderer renderer = null;
                StandIn.Build(() =>
                {
                    renderer = new GameObject("Rock").AddComponent<MeshRenderer>();
                    renderer.gameObject.AddComponent<DeviceDependantMaterials>().Set("highQualityMaterial", high).Set("mediumQualityMaterial", medium).Set("lowQualityMaterial", low);
                });
                Assert.Same(expected, renderer.sharedMaterial);
            }
        }

        [Fact]
        public void FlareBrightnessFallsWithDistanceToTheCamera()
        {
            LensFlare sun = null, lamp = null;
            StandIn.Build(() =>
            {
                var camera = new GameObject("Camera") { tag = "MainCamera" };
                // The camera is 10 units from the flares at the origin, which sets the distance
                // used for scaling.
                camera.transform.position = new Vector3(0, 0, -10);
                sun = new GameObject("Sun").AddComponent<LensFlareScale>().Set("intensity", 20f).GetComponent<LensFlare>();
                var lamps = new GameObject("Lamps");
                lamp = new GameObject("Lamp").AddComponent<LensFlare>();
                lamp.brightness = 2;
                lamp.transform.SetParent(lamps.transform);
                lamps.AddComponent<LensFlareGroupScale>();
            });
            StandIn.Step();
            // The sun, with intensity 20, ends at brightness 2. The lamp under the group, set to
            // 2, ends at 1.
            Assert.Equal(2, sun.brightness, 3);
            Assert.Equal(1, lamp.brightness, 3);
        }

        [Fact]
        public void ColourFadesToTheDesiredColourAndToEachNewOne()
        {
            Material material = NewMaterial();
            material.color = Color.black;
            MaterialColorFading fade = null;
            StandIn.Build(() => fade = new GameObject("Glow").AddComponent<MaterialColorFading>().Set("effectMaterial", material).Set("updateInterval", 0.5f).Set("lerpSpeed", 1f));
            // 31 frames passes the first 0.5 s update interval. Red is then halfway from black to
            // the default desired colour, white.
            StandIn.Step(31);
            Assert.Equal(0.5f, material.color.r, 2);
            StandIn.Step(40);
            Assert.Equal(Color.white, material.color);
            // Changing DesiredColor starts a new fade from white, which reaches red within 70
            // frames.
            fade.DesiredColor = Color.red;
            StandIn.Step(70);
            Assert.Equal(Color.red, material.color);
        }

        [Fact]
        public void AnImageServedOnLocalhostIsPutOnTheMaterialAndAClosedPortGivesTheDefault()
        {
            // A 3×2 image with two known pixels, encoded to PNG, is what the local server returns.
            var image = new Texture2D(3, 2);
            image.SetPixel(0, 0, Color.red);
            image.SetPixel(2, 1, Color.blue);
            byte[] png = image.EncodeToPNG();
            // Only the first port gets a listener, so requests to the second port are refused.
            int served = FreePort(), closed = FreePort();
            using var listener = new System.Net.HttpListener();
            listener.Prefixes.Add("http://localhost:" + served + "/");
            listener.Start();
            // The background task answers exactly one request with the PNG bytes and then closes
            // the response.
            System.Threading.Tasks.Task.Run(() =>
            {
                System.Net.HttpListenerContext context = listener.GetContext();
                context.Response.OutputStream.Write(png, 0, png.Length);
                context.Response.Close();
            });
            var fallback = new Texture2D(2, 2);
            MeshRenderer poster = null, broken = null;
            StandIn.Build(() =>
            {
                poster = new GameObject("Poster").AddComponent<MeshRenderer>();
                poster.sharedMaterial = NewMaterial();
                poster.gameObject.AddComponent<NetworkTexture>().Set("url", "http://localhost:" + served + "/poster.png").Set("defaultImage", fallback);
                broken = new GameObject("Broken").AddComponent<MeshRenderer>();
                broken.sharedMaterial = NewMaterial();
                broken.gameObject.AddComponent<NetworkTexture>().Set("url", "http://localhost:" + closed + "/poster.png").Set("defaultImage", fallback);
            });
            // Polls for up to 500 frames with a 10 ms sleep each, about five seconds, until both
            // renderers have a texture or the time runs out.
            for (int i = 0; i < 500 && (poster.material.mainTexture == null || broken.material.mainTexture == null); i++)
            {
                StandIn.Step();
                System.Threading.Thread.Sleep(10);
            }
            var texture = (Texture2D)poster.material.mainTexture;
            Assert.Equal((3, 2), (texture.width, texture.height));
            Assert.Equal(Color.red, texture.GetPixel(0, 0));
            Assert.Equal(Color.blue, texture.GetPixel(2, 1));
            // A pixel that was never set reads back as transparent black after the PNG round trip.
            Assert.Equal(new Color(0, 0, 0, 0), texture.GetPixel(1, 0));
            // The failed download leaves the configured default image on the material.
            Assert.Same(fallback, broken.material.mainTexture);
        }

        private static int FreePort()
        {
            // Binding to port 0 lets the operating system pick an unused port. The listener is
            // stopped again, so only the number is returned.
            var socket = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
            socket.Start();
            int port = ((System.Net.IPEndPoint)socket.LocalEndpoint).Port;
            socket.Stop();
            return port;
        }

        [Fact]
        public void ColourFollowsTheLargerOfDistanceAndAngle()
        {
            Material sky = NewMaterial();
            PositionalColoring coloring = null;
            Transform target = null, pivot = null;
            StandIn.Build(() =>
            {
                target = new GameObject("Target").transform;
                target.position = new Vector3(55, 0, 0);
                pivot = new GameObject("Pivot").transform;
                coloring = new GameObject("Sky").AddComponent<PositionalColoring>().Set("mat", sky).Set("closeColor", Color.black).Set("farColor", Color.white)
                    .Set("target", target).Set("closeDistance", 10f).Set("rotationTarget", pivot).Set("pivot", new GameObject("Rest").transform);
            });
            StandIn.Step();
            // With the pivot still at rest, the distance from the target at x = 55 sets the colour
            // to 0.5 red.
            Assert.Equal(0.5f, sky.color.r, 3);
            // Turning 135 degrees gives an angle factor of 135/180 = 0.75, larger than the
            // distance's 0.5, so red becomes 0.75.
            pivot.rotation = Quaternion.Euler(0, 135, 0);
            StandIn.Step();
            Assert.Equal(0.75f, sky.color.r, 3);
            // The exponential fade with power 2 squares the factor: 0.75² = 0.5625.
            coloring.Set("fadeType", Graph.EXPONENTIAL).Set("power", 2f);
            StandIn.Step();
            Assert.Equal(0.5625f, sky.color.r, 3);
        }

        [Fact]
        public void CollectionsApplyARandomAssetOrLogWhenTheObjectCannotTakeIt()
        {
            var mesh = new Mesh();
            Sprite sprite = Sprite.Create(new Texture2D(4, 4), new Rect(0, 0, 4, 4), Vector2.zero);
            StringCollection names = ScriptableObject.CreateInstance<StringCollection>().Set("strings", new[] { "Ada", "Bo" });
            MeshCollection meshes = ScriptableObject.CreateInstance<MeshCollection>().Set("meshes", new[] { mesh });
            SpriteCollection sprites = ScriptableObject.CreateInstance<SpriteCollection>().Set("sprites", new[] { sprite });
            var go = new GameObject("Npc");
            MeshFilter filter = go.AddComponent<MeshFilter>();
            SpriteRenderer spriteRenderer = go.AddComponent<SpriteRenderer>();
            // Each collection writes a random entry into the part of the object it targets: the
            // name, the MeshFilter mesh or the SpriteRenderer sprite.
            names.Apply(go);
            meshes.Apply(go);
            sprites.Apply(go);
            Assert.Contains(go.name, new[] { "Ada", "Bo" });
            Assert.Same(mesh, filter.sharedMesh);
            Assert.Same(sprite, spriteRenderer.sprite);
            Assert.Equal(2, names.Count);
            // GetRandom takes the caller's Random, so a seeded one can be passed.
            Assert.Contains((string)names.GetRandom(new System.Random(3)), new[] { "Ada", "Bo" });
            List<string> logs = Logs();
            // Objects without a MeshFilter or SpriteRenderer are left alone, and one "does not
            // contain" line is logged for each.
            meshes.Apply(new GameObject("Bare"));
            sprites.Apply(new GameObject("Bare"));
            Assert.Equal(2, logs.Count(l => l.StartsWith("Bare does not contain")));
        }

        private static SmartMesh Smart(Vector3[] vertices, params int[] triangles)
        {
            // The UVs copy each vertex's x and y, so later checks can compare UVs with positions.
            var mesh = new Mesh { vertices = vertices, triangles = triangles, uv = vertices.Select(v => new Vector2(v.x, v.y)).ToArray() };
            mesh.RecalculateNormals();
            return new SmartMesh(mesh);
        }

        /// <summary>
        /// Face normal of the triangle starting at index i, taken from its winding order; reversing
        /// the winding flips the sign.
        /// </summary>
        private static Vector3 Normal(Vector3[] v, int[] t, int i) { return Vector3.Cross(v[t[i + 1]] - v[t[i]], v[t[i + 2]] - v[t[i]]).normalized; }

        [Fact]
        public void SplitVerticesMergeBackOnlyWhereTheNormalsAgreeAndKeepTheirUVs()
        {
            // Two flat triangles and a third folded up along p1-p3: the fold's copies must stay apart.
            var points = new[] { Vector3.zero, Vector3.right, Vector3.up, new Vector3(1, 1, 0), new Vector3(2, 0, 1) };
            SmartMesh smart = Smart(points, 0, 1, 2, 1, 3, 2, 3, 1, 4);
            smart.SplitSharedVertices();
            // Splitting gives each of the three triangles its own three vertices: 9 in all.
            Assert.Equal(9, smart.SmartVertices.Count);
            smart.MergeSharedVertices();
            // The two flat triangles merge back to share p1 and p2, making 4 vertices. The folded
            // triangle keeps its 3 copies, for 7 in all.
            Assert.Equal(7, smart.SmartVertices.Count);
            smart.UpdateMesh();
            Assert.Equal(7, smart.Mesh.vertexCount);
            Assert.Equal(smart.Mesh.vertices.Select(p => new Vector2(p.x, p.y)), smart.Mesh.uv);
            // Extruding the outside edge must add a UV for every vertex it creates.
            smart.ExtrudeEdges(smart.GetOutsideEdge(), Vector3.forward, false);
            Assert.Equal(smart.Mesh.vertexCount, smart.Mesh.uv.Length);
        }

        [Fact]
        public void SpreadReachesNeighboursStepByStep()
        {
            var points = new[] { Vector3.zero, Vector3.right, Vector3.up, new Vector3(1, 1, 0), new Vector3(2, 0, 0), new Vector3(2, 1, 0) };
            SmartMesh strip = Smart(points, 0, 2, 1, 1, 2, 3, 1, 3, 4, 4, 3, 5);
            // The strip's four triangles use 12 edges with 3 shared between neighbours, which
            // leaves 6 on the outside.
            Assert.Equal(6, strip.GetOutsideEdge().Length);
            // From triangle 0, spreads of 1, 2 and 3 reach 2, 3 and 4 triangles, one neighbour
            // further along the strip each step.
            Assert.Equal(new[] { 2, 3, 4 }, new[] { 1, 2, 3 }.Select(spread => strip.GetTriangleSpread(0, spread).Count));
            SmartTriangle first = strip.SmartTriangles[0];
            Vector3 normal = first.normal;
            // Flip reverses the winding, so the stored normal is negated.
            first.Flip();
            Same(-normal, first.normal);
            SmartTriangle last = strip.SmartTriangles[3];
            strip.RemoveTriangles(new[] { last });
            // With three triangles left, 9 edges minus 2 shared pairs leave 5 on the outside.
            Assert.Equal(5, strip.GetOutsideEdge().Length);
            Assert.DoesNotContain(last, strip.SmartTriangles[2].adjacentTriangles);
        }

        [Fact]
        public void MeshesWithoutUVsAndWithNearlyEqualNormalsSplitAndMergeIntoTheirOwnTriangles()
        {
            // A mesh with no UVs must still split, into 3 vertices for its one triangle.
            var bare = new SmartMesh(new Mesh { vertices = new[] { Vector3.zero, Vector3.right, Vector3.up }, triangles = new[] { 0, 1, 2 } });
            bare.SplitSharedVertices();
            Assert.Equal(3, bare.SmartVertices.Count);

            // Three triangles meeting at the origin, tilted 0, 0.016 and 0.008 rad: the last one's
            // normal is within the tolerance of both others, which are not within it of each other.
            var points = new List<Vector3>();
            foreach (float t in new[] { 0f, 0.016f, 0.008f })
                points.AddRange(new[] { Vector3.zero, Vector3.right * (points.Count + 1), new Vector3(0, Mathf.Cos(t), Mathf.Sin(t)) * (points.Count + 1) });
            SmartMesh fan = Smart(points.ToArray(), Enumerable.Range(0, 9).ToArray());
            fan.MergeSharedVertices();
            fan.UpdateMesh();
            // Every triangle still reads back its input corners in order, so merging moved no
            // position.
            Assert.Equal(points, fan.Mesh.triangles.Select(i => fan.Mesh.vertices[i]));
        }

        [Fact]
        public void ExtrudedEdgesGetQuadsWithMatchingUVsAndTheChosenWinding()
        {
            var points = new[] { Vector3.zero, Vector3.right, Vector3.up, new Vector3(1, 1, 0) };
            var normals = new List<Vector3>();
            foreach (bool reverse in new[] { false, true })
            {
                SmartMesh quad = Smart(points, 0, 2, 1, 1, 2, 3);
                SmartEdge edge = quad.GetOutsideEdge()[0];
                Vector3 a = edge.vertexX.point, b = edge.vertexY.point;
                // reverse chooses the winding of the new quad, while the edge and its extrusion
                // vector stay the same.
                quad.ExtrudeEdges(new[] { edge }, Vector3.forward, reverse);
                Vector3[] v = quad.Mesh.vertices;
                Assert.Equal(8, v.Length);
                // The four new vertices come first: the edge's two ends, then those ends moved by
                // the extrusion vector.
                Assert.Equal(new[] { a, b, b + Vector3.forward, a + Vector3.forward }, v.Take(4));
                // The extruded copies take the UVs of the vertices they came from.
                Assert.Equal(new[] { a, b, b, a }.Select(p => new Vector2(p.x, p.y)), quad.Mesh.uv.Take(4));
                normals.Add(Normal(v, quad.Mesh.GetTriangles(0), 0));
            }
            // The two windings give opposite face normals for the first extruded triangle.
            Same(-normals[0], normals[1]);
        }

        [Fact]
        public void TiltEasesAgainstTheInputAxis()
        {
            // The input axis is static, so it is cleared before and after the test to keep it from
            // affecting other tests.
            CrossPlatformInputManager.Clear();
            AntiRotation tilt = null;
            StandIn.Build(() => tilt = new GameObject("Boat").AddComponent<AntiRotation>().Set("inputObject", ScriptableObject.CreateInstance<CrossPlatformUserInput>()));
            CrossPlatformInputManager.SetAxis("Horizontal", 1);
            StandIn.Step();
            // In the first frame with Horizontal at 1, the rotation's z moves by -0.5 × 4 / 60,
            // about -0.033, toward the target.
            Assert.Equal(-0.5f * 4 / 60, tilt.transform.localRotation.z, 3);
            StandIn.Step(120);
            // After two more seconds, z has eased close to its -0.5 target.
            Assert.InRange(tilt.transform.localRotation.z, -0.51f, -0.45f);
            CrossPlatformInputManager.Clear();
        }

        [Fact]
        public void ObjectFacesItsVelocity()
        {
            Rigidbody dart = null;
            StandIn.Build(() =>
            {
                dart = new GameObject("Dart").AddComponent<Rigidbody>();
                dart.gameObject.AddComponent<FaceVelocity>().Set("rBody", dart);
            });
            // A velocity along -z turns the dart to face Vector3.back.
            dart.velocity = new Vector3(0, 0, -3);
            StandIn.Step();
            Same(Vector3.back, dart.transform.forward);
        }

        [Fact]
        public void FollowerCopiesTheChosenPartsOfItsTarget()
        {
            Transform target = null, follower = null;
            StandIn.Build(() =>
            {
                target = new GameObject("Target").transform;
                target.position = new Vector3(5, 0, 0);
                follower = new GameObject("Follower").transform;
                follower.position = new Vector3(2, 1, 0);
                // maintainOffset keeps the starting offset, follower minus target: (2, 1, 0) − (5,
                // 0, 0) = (-3, 1, 0).
                follower.gameObject.AddComponent<MatchTargetTransform>().Set("target", target).Set("updateMethod", UpdateMethod.LATE_UPDATE).Set("maintainOffset", true)
                    .Set("positionAxis", new AxisToggle { x = true }).Set("rotationAxis", new RotationAxisToggle { y = true, w = true }).Set("scaleAxis", new AxisToggle { z = true });
            });
            target.position = new Vector3(6, 0, 0);
            target.rotation = Quaternion.Euler(0, 90, 0);
            target.localScale = new Vector3(1, 1, 4);
            // Three steps make sure the late-update copy has run.
            StandIn.Step(3);
            // Only x follows: 6 + (-3) = 3, while y keeps its own 1.
            Same(new Vector3(3, 1, 0), follower.position);
            // A rotation of 90 degrees about y has only y and w components, so copying those two
            // reproduces the target's rotation.
            Assert.True(target.rotation == follower.rotation);
            // Only the z scale is copied, giving (1, 1, 4).
            Same(new Vector3(1, 1, 4), follower.localScale);
        }

    }
}

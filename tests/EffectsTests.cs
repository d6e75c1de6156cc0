/*
 * Tests the game's camera, background, effect, throwing, checkpoint and pooling components one by
 * one, each in a fresh world. A test resets EngineHost, builds its objects inside
 * EngineHost.Build, then advances time with Frame or Run while injecting touches, lifts or scroll,
 * and asserts on transforms, camera sizes and console text captured by Game.Output. The screen
 * arithmetic fits a 1920 by 1080 screen: 960 and 540 are its centre and 16/9 its aspect.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;

public class EffectsTests
{
    static T Make<T>(float x = 0, float y = 0, float z = 0) where T : Component
    {
        // Each component gets its own object, named after the type and placed in world space.
        var g = new GameObject(typeof(T).Name);
        g.transform.position = new Vector3(x, y, z);
        return g.AddComponent<T>();
    }

    static Camera Cam(float size)
    {
        // The camera sits 15 units back and is tagged so that Camera.main finds it.
        Camera c = Make<Camera>(0, 0, -15);
        c.tag = "MainCamera";
        c.orthographicSize = size;
        return c;
    }

    static void Touches(params float[] xs)
    {
        // Finger i is put at xs[i] on the screen's middle row, then exactly one frame runs.
        // Lifting is done separately with EngineHost.Lift.
        for (int i = 0; i < xs.Length; i++) EngineHost.Touch(i, new Vector2(xs[i], 540));
        EngineHost.Frame();
    }

    [Fact]
    public void PanZoomPansUnderTheFingerZoomsWithinLimitsAndStaysInsideTheLevel()
    {
        EngineHost.Reset();
        Camera cam = null;
        EngineHost.Build(() =>
        {
            cam = Cam(5);
            PanZoom p = Make<PanZoom>();
            p.camera = cam;
            p.offsetY = 0;
            p.keepObjectInPosition = new GameObject("Keep");
            p.levelBoundaries = Make<BoxCollider2D>();
            p.levelBoundaries.size = new Vector2(30, 20);
        });
        Touches(960);
        // The world point under the first finger is recorded before the drag.
        Vector3 grabbed = cam.ScreenToWorldPoint(new Vector3(960, 540));
        Touches(1060);
        // Moving 100 px right shifts the camera 100 × 5 / 540 ≈ 0.926 units left, since size 5
        // spans 540 px from centre to top. The next line checks that the grabbed point stays under
        // the finger.
        Assert.Equal(-100 * 5 / 540f, cam.transform.position.x, 3);
        Assert.Equal(grabbed.x, cam.ScreenToWorldPoint(new Vector3(1060, 540)).x, 3);
        Touches(1900);
        // Dragging to 1900 would cross the boundary, so the camera stops where its left edge meets
        // the box side at −15: −15 + 5 × 16/9 ≈ −6.111.
        Assert.Equal(-15 + 5 * 16 / 9f, cam.transform.position.x, 3);
        EngineHost.Lift(0);
        EngineHost.Run(0.1f);
        // Spreading the fingers to 140 and then 240 px apart drives the size down to its lower
        // limit, 1.
        Touches(960, 1100);
        Touches(960, 1200);
        Assert.Equal(1, cam.orthographicSize);
        Touches(960, 1000);
        // Fingers 40 px apart push the size to its upper limit, 8, and the clamp is recomputed
        // with the wider view: −15 + 14.222 ≈ −0.778.
        Assert.Equal(8, cam.orthographicSize);
        Assert.Equal(-15 + 8 * 16 / 9f, cam.transform.position.x, 3);
        EngineHost.Lift(0);
        EngineHost.Lift(1);
        EngineHost.Run(0.1f);
        // With both fingers lifted, a scroll of 0.3 on its own brings the size back to 5.
        EngineHost.Scroll(0.3f);
        EngineHost.Frame();
        Assert.Equal(5, cam.orthographicSize, 3);
    }

    [Fact]
    public void PinchZoomChangesSizeWithinItsBoundsOrTheFieldOfView()
    {
        EngineHost.Reset();
        Camera cam = null;
        EngineHost.Build(() =>
        {
            cam = Cam(120);
            Make<PinchZoom>().currentCamera = cam;
        });
        Touches(900, 1000);
        Touches(900, 980);
        // 100 → 80 px apart gives +10, half a unit per pixel. 80 → 300 would give 20 but stops at
        // 100, and 300 → 100 would give 200 but stops at 150.
        Assert.Equal(130, cam.orthographicSize, 3);
        Touches(900, 1200);
        Assert.Equal(100, cam.orthographicSize, 3);
        Touches(900, 1000);
        Assert.Equal(150, cam.orthographicSize, 3);
        cam.orthographic = false;
        // Once perspective, the same pinch drives fieldOfView instead: 100 → 120 px lowers it by
        // 10, from the default 60 to 50.
        Touches(900, 1020);
        Assert.Equal(50, cam.fieldOfView, 3);
    }

    [Fact]
    public void ParallaxMovesBackgroundsAgainstTheCameraByDepthAndDirectionEased()
    {
        EngineHost.Reset();
        Transform cam = null, near = null, far = null;
        Parallax p = null;
        EngineHost.Build(() =>
        {
            cam = new GameObject("Cam").transform;
            far = new GameObject("Far").transform;
            far.position = new Vector3(0, 1, 3);
            near = new GameObject("Near").transform;
            near.position = new Vector3(0, 1, -2);
            p = Make<Parallax>();
            p.cam = cam;
            p.parallaxObject = new[]
            {
                new ParallaxBackground { background = far, directionRight = true, smooth = 60 },
                new ParallaxBackground { background = near, smooth = 30 },
            };
        });
        // The first frame runs before the camera moves.
        EngineHost.Frame();
        cam.position = new Vector3(1, 0, 0);
        EngineHost.Frame();
        // After the camera moves +1, far (z 3, directionRight) lands at −3 and near (z −2) at +1,
        // and y stays at 1.
        Assert.Equal(-3, far.position.x, 3);
        Assert.Equal(1, near.position.x, 3);
        Assert.Equal(1, near.position.y);
        // uniqueSmoot with smooth 60 replaces the per-layer values. A second unit step takes far
        // to −6 and near to 3, a 2-unit step for near this time.
        p.uniqueSmoot = true;
        p.smooth = 60;
        cam.position = new Vector3(2, 0, 0);
        EngineHost.Frame();
        Assert.Equal(-6, far.position.x, 3);
        Assert.Equal(3, near.position.x, 3);
    }

    [Fact]
    public void TilingClonesTheBackgroundBesideItselfOncePerMissingNeighbour()
    {
        EngineHost.Reset();
        Camera cam = null;
        Tiling t = null;
        EngineHost.Build(() =>
        {
            cam = Cam(1);
            Transform row = new GameObject("Row").transform;
            t = Make<Tiling>();
            t.transform.parent = row;
            // 1000 px at Sprite.Create's default 100 pixels per unit makes the sprite 10 units
            // wide, so neighbours belong at ±10.
            t.gameObject.AddComponent<SpriteRenderer>().sprite = Sprite.Create(new Texture2D(1000, 100), new Rect(0, 0, 1000, 100), new Vector2(0.5f, 0.5f));
            t.cam = cam;
            t.camTransform = cam.transform;
            t.reverseScale = true;
        });
        EngineHost.Run(0.1f);
        // With a size-1 camera at the centre, no clone is made yet.
        Assert.Single(UnityEngine.Object.FindObjectsOfType<Tiling>());
        cam.transform.position = new Vector3(2, 0, -15);
        EngineHost.Run(0.1f);
        Tiling right = UnityEngine.Object.FindObjectsOfType<Tiling>().Single(x => x != t);
        // The right clone sits at 10, mirrored because reverseScale is set, under the same parent.
        Assert.Equal(10, right.transform.position.x, 3);
        Assert.True(right.GetComponent<SpriteRenderer>().flipX);
        Assert.Same(t.transform.parent, right.transform.parent);
        cam.transform.position = new Vector3(-2, 0, -15);
        EngineHost.Run(0.1f);
        cam.transform.position = new Vector3(2, 0, -15);
        EngineHost.Run(0.1f);
        // Moving left and then right again adds only a left tile: the right one is not cloned
        // twice.
        float[] xs = UnityEngine.Object.FindObjectsOfType<Tiling>().Select(x => x.transform.position.x).OrderBy(x => x).ToArray();
        Assert.Equal(new[] { -10f, 0f, 10f }, xs);
    }

    [Fact]
    public void EffectsPulseTheScaleSwingXAndStopParticlesAfterTheirDuration()
    {
        EngineHost.Reset();
        ScaleIncrement s = null;
        ShakeGameObject shake = null;
        CFX_AutoStopLoopedEffect fx = null;
        EngineHost.Build(() =>
        {
            s = Make<ScaleIncrement>();
            s.scaleIncrement = 0.1f;
            s.velocityIncrement = 2;
            shake = Make<ShakeGameObject>(5, 1, 0);
            shake.speed = 2;
            shake.amount = 3;
            fx = Make<CFX_AutoStopLoopedEffect>();
            fx.effectDuration = 0.5f;
            fx.gameObject.AddComponent<CFX_Demo_Translate>();
        });
        float min = 1, max = 1;
        for (int i = 0; i < 60; i++)
        {
            EngineHost.Frame();
            min = Math.Min(min, s.transform.localScale.x);
            max = Math.Max(max, s.transform.localScale.x);
        }
        // Over 60 frames the scale x swings between about 0.9 and 1.1 (1 ± scaleIncrement), and z
        // follows x.
        Assert.InRange(max, 1.09f, 1.101f);
        Assert.InRange(min, 0.89f, 0.901f);
        Assert.Equal(s.transform.localScale.x, s.transform.localScale.z);
        // While not shaking, x stays at its start of 5.
        Assert.Equal(5, shake.transform.position.x);
        shake.shaking = true;
        EngineHost.Run(0.5f);
        // While shaking, x = 5 + sin(time × speed) × amount, and y is left untouched.
        Assert.Equal(5 + Mathf.Sin(Time.time * 2) * 3, shake.transform.position.x, 4);
        Assert.Equal(1, shake.transform.position.y);
        ParticleSystem ps = fx.GetComponent<ParticleSystem>();
        // The effect is stopped after the preceding frames, and the translate component is
        // disabled.
        Assert.False(ps.isPlaying);
        Assert.False(fx.GetComponent<CFX_Demo_Translate>().enabled);
        ps.Play();
        // The object is toggled before timing. The particles are still playing at 0.4 s and
        // stopped at 0.6 s, past the 0.5 s duration.
        fx.gameObject.SetActive(false);
        fx.gameObject.SetActive(true);
        EngineHost.Run(0.4f);
        Assert.True(ps.isPlaying);
        EngineHost.Run(0.2f);
        Assert.False(ps.isPlaying);
    }

    [Fact]
    public void ThrowsHitTheirTargets()
    {
        EngineHost.Reset();
        Transform target = null, flier = null;
        Rigidbody2D near = null, far = null;
        EngineHost.Build(() =>
        {
            Projectile p = Make<Projectile>();
            p.throwPoint = p.transform;
            p.target = new GameObject("Target").transform;
            p.target.position = new Vector3(5, 2, 0);
            p.ball = EngineHost.Prefab(() => Make<Rigidbody2D>().gameObject);
            p.ball.name = "Ball";
            ThrowSimulation sim = Make<ThrowSimulation>(20, 0, 0);
            sim.speed = 1;
            sim.Target = target = new GameObject("Goal").transform;
            target.position = new Vector3(30, 0, 0);
            sim.Projectile = flier = new GameObject("Flier").transform;
            flier.position = new Vector3(0, 5, 0);
            near = Make<Rigidbody2D>(50, 0, 0);
            far = Make<Rigidbody2D>(80, 0, 0);
            foreach (Rigidbody2D ball in new[] { near, far })
            {
                ThrowPhysicBased t = Make<ThrowPhysicBased>();
                t.ball = ball;
                t.force = 12;
                t.target = new GameObject("Aim").transform;
                t.target.position = ball.position + new Vector2(ball == near ? 10 : 30, 0);
            }
        });
        string log = Game.Output(() => EngineHost.Frame());
        // The first frame prints "we Can" exactly once, and the far ball, aimed 30 units off, gets
        // no x velocity.
        Assert.Single(log.Split('\n'), l => l.Trim() == "we Can");
        Assert.Equal(0, far.velocity.x);
        Transform ball = GameObject.Find("Ball(Clone)").transform;
        float nearest = float.MaxValue;
        for (int i = 0; i < 150; i++)
        {
            if (i == 59)
            {
                // The Projectile's clone reaches its target (5, 2) around frame 59, within 0.15.
                Assert.Equal(5, ball.position.x, 0.15);
                Assert.Equal(2, ball.position.y, 0.15);
            }
            // The flier waits at its start through frame 80 and is still above y 2 at frame 130.
            if (i == 80) Assert.Equal(new Vector3(0, 5, 0), flier.position);
            if (i == 130) Assert.True(flier.position.y > 2);
            nearest = Math.Min(nearest, Vector2.Distance(near.position, new Vector2(60, 0)));
            EngineHost.Frame();
        }
        // The near ball passes within 0.3 of its aim point (60, 0).
        Assert.InRange(nearest, 0, 0.3f);
        EngineHost.Run(1);
        // One second later the flier lands on Goal at (30, 0).
        Assert.Equal(30, flier.position.x, 0.15);
        Assert.Equal(0, flier.position.y, 0.15);
    }

    [Fact]
    public void MakeCheckpointDropsFireTaggedCheckpointsThatDrawCheckPointJoins()
    {
        EngineHost.Reset();
        DrawCheckPoint draw = null;
        EngineHost.Build(() =>
        {
            Make<MakeCheckpoint>(1, 2, 0);
            draw = Make<DrawCheckPoint>();
        });
        EngineHost.Run(0.5f);
        GameObject[] fires = GameObject.FindGameObjectsWithTag("Fire");
        // After 0.5 s there are three "Fire"-tagged checkpoints, all at the maker's position,
        // named without a clone suffix. DrawCheckPoint holds exactly them, in the order
        // FindGameObjectsWithTag returns.
        Assert.Equal(3, fires.Length);
        Assert.All(fires, f => Assert.Equal(new Vector3(1, 2, 0), f.transform.position));
        Assert.Equal("Checkpoint", fires[0].name);
        Assert.Equal(fires, draw.checkpoint);
    }

    [Fact]
    public void PoolObjectOnReuseReportsTheReuse()
    {
        EngineHost.Reset();
        PoolObject pooled = null;
        EngineHost.Build(() => pooled = Make<PoolObjectOnReuse>());
        // Called through a PoolObject reference, the reuse hook prints this message.
        Assert.Contains("REUSAR ESTE OBJETO!", Game.Output(pooled.OnObjectReuse));
    }
}

/*
 * Exercises the Tweener component through its TweenerManager under a stepped engine clock: chained
 * move and rotate calls, a delayed tween fast-forwarded after a paused frame, sequences built from
 * type-name entries, and a tween of one rotation axis. The last test checks the width, height and
 * bounds extension helpers on transforms. Time advances only through Engine.Frame, so each
 * assertion reads the state after a known number of seconds.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Framework.Display;
using Framework.Extensions;
using Framework.Tweens;
using UnityEngine;
using Xunit;

namespace Tests.Jobs;

public class TweenTests : FrameworkTest
{
    [Fact]
    public void TweenMovesTheTransformToItsEndValues()
    {
        var tweener = Add<Tweener>();
        bool completed = false;

        // A 0.2-second tween split into two 0.1-second frames: after the first frame x must lie
        // strictly between start and end (0.1 to 2.9, not 0 or 3), so the value is interpolated;
        // after the second frame the complete delegate has run.
        tweener.TweenerManager.Tween(0.2f).MoveToX(3).MoveToY(-2).RotateToZ(90).SetCompleteDelegate(() => completed = true);
        Engine.Frame(0.1f);
        Assert.InRange(tweener.transform.localPosition.x, 0.1f, 2.9f);
        Engine.Frame(0.1f);

        Assert.True(completed);
        Assert.Equal(new Vector3(3, -2, 0), tweener.transform.localPosition);
        Assert.Equal(90f, tweener.transform.localEulerAngles.z, 3);
        // The tweening flag exposed as an observable is cleared at completion, as well as the
        // transform reaching its values.
        Assert.Equal(false, tweener.Observables["_isTweening"].GetValueObject());
    }

    [Fact]
    public void FastForwardEndsATweenStillInItsDelayWhileTheGameIsPaused()
    {
        var tweener = Add<Tweener>();
        Time.timeScale = 0; // paused: the frame's delta is zero
        // One zero-delta frame runs before the tween is created, and the fast-forward below must
        // still finish a tween that has not left its delay.
        Engine.Frame();
        Time.timeScale = 1;

        // Duration 0.2 with a 0.5-second delay, so no frame has moved it yet.
        tweener.TweenerManager.Tween(0.2f, 0.5f).MoveToX(3);
        // FastForward runs on a worker task with a 5-second limit; if it does not return in time
        // the assertion fails instead of the test run blocking.
        Assert.True(Task.Run(tweener.TweenerManager.FastForward).Wait(5000));

        Assert.Equal(3f, tweener.transform.localPosition.x);
    }

    [Fact]
    public void TweenSequencesByTypeNameRunOneAfterTheOther()
    {
        // Builds a 0.1-second sequence holding one entry, addressed by a type name and a number.
        TweenerSequence Sequence(string type, float value) => new TweenerSequence
        {
            Duration = 0.1f, TweenTypeValues = new List<TweenTypeValue> { new TweenTypeValue { typeName = type, numberValue = value } }
        };
        var tweener = Add<Tweener>();
        tweener.TweenerManager.TweenerSequences = new List<TweenerSequence> { Sequence("Move/X", 5), Sequence("Scale/All", 2) };

        tweener.TweenerManager.StartTweeningSequence();
        Engine.Frame(0.1f);
        // After the first 0.1 s only the move has run: x reaches 5 while scale is still 1, so the
        // second sequence waits for the first.
        Assert.Equal((5f, 1f), (tweener.transform.localPosition.x, tweener.transform.localScale.x));
        Engine.Frame(0.1f);

        Assert.Equal(new Vector3(2, 2, 2), tweener.transform.localScale);
        // Once both sequences end, the manager no longer reports tweening.
        Assert.False(tweener.TweenerManager.IsTweening);
    }

    [Fact]
    public void TweenOfRotationXKeepsYAndZ()
    {
        var tweener = Add<Tweener>();
        // Starting at z = 270 makes a lost axis visible, since a reset would read 0.
        tweener.transform.localEulerAngles = new Vector3(0, 0, 270);

        tweener.TweenerManager.Tween(0.1f).RotateToX(30);
        Engine.Frame(0.1f);

        var euler = tweener.transform.localEulerAngles;
        // Rounding to three places absorbs float error in the Euler angles read back from the
        // rotation.
        Assert.Equal((30f, 0f, 270f), ((float)System.Math.Round(euler.x, 3), (float)System.Math.Round(euler.y, 3), (float)System.Math.Round(euler.z, 3)));
    }

    [Fact]
    public void SizesAndBoundsAreInLocalSpace()
    {
        var sized = new GameObject("Sized").AddComponent<BoundsOverride>();
        sized.rect = new Rect(0, 0, 10, 20);
        sized.transform.localScale = new Vector3(2, 2, 1);
        // With local scale 2, a world-space size would differ; setting 30 on a 10 x 20 rect and
        // reading back 30 shows set and get agree in local units.
        sized.transform.SetWidth(30);
        sized.transform.SetHeight(30);
        Assert.Equal((30f, 30f), (sized.transform.GetWidth(), sized.transform.GetHeight()));

        var mesh = new GameObject("Mesh").AddComponent<MeshRenderer>();
        mesh.transform.position = new Vector3(100, 50, 0);
        mesh.bounds = new Bounds(new Vector3(100, 50, 0), new Vector3(10, 20, 0));
        // World bounds of 10 x 20 centred at (100, 50), with the transform at that same point,
        // come back as a rect centred on the origin: from (-5, -10) to (5, 10).
        Assert.Equal(new Rect(-5, -10, 10, 20), mesh.transform.GetBounds());
    }
}

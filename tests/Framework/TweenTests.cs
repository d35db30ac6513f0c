using System.Collections.Generic;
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

        tweener.TweenerManager.Tween(0.2f).MoveToX(3).MoveToY(-2).RotateToZ(90).SetCompleteDelegate(() => completed = true);
        Engine.Frame(0.1f);
        Assert.InRange(tweener.transform.localPosition.x, 0.1f, 2.9f);
        Engine.Frame(0.1f);

        Assert.True(completed);
        Assert.Equal(new Vector3(3, -2, 0), tweener.transform.localPosition);
        Assert.Equal(90f, tweener.transform.localEulerAngles.z, 3);
        Assert.Equal(false, tweener.Observables["_isTweening"].GetValueObject());
    }

    [Fact]
    public void TweenSequencesByTypeNameRunOneAfterTheOther()
    {
        TweenerSequence Sequence(string type, float value) => new TweenerSequence
        {
            Duration = 0.1f, TweenTypeValues = new List<TweenTypeValue> { new TweenTypeValue { typeName = type, numberValue = value } }
        };
        var tweener = Add<Tweener>();
        tweener.TweenerManager.TweenerSequences = new List<TweenerSequence> { Sequence("Move/X", 5), Sequence("Scale/All", 2) };

        tweener.TweenerManager.StartTweeningSequence();
        Engine.Frame(0.1f);
        Assert.Equal((5f, 1f), (tweener.transform.localPosition.x, tweener.transform.localScale.x));
        Engine.Frame(0.1f);

        Assert.Equal(new Vector3(2, 2, 2), tweener.transform.localScale);
        Assert.False(tweener.TweenerManager.IsTweening);
    }
}

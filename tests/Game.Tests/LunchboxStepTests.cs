using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class LunchboxStepTests : StepTest
{
    [Fact]
    public void Probe()
    {
        OpenStep<LunchBoxShapeRecipeStep>("Sandwich");
        var view = CurrentView<LunchBoxShapeStepView>();
        Assert.NotNull(view);
    }
}

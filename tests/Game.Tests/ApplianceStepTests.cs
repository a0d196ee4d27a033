using System;
using System.Linq;
using UnityEngine;
using Xunit;
using Xunit.Abstractions;

public class ApplianceStepTests : StepTest
{
    private readonly ITestOutputHelper m_Out;
    public ApplianceStepTests(ITestOutputHelper output) { m_Out = output; }

    [Theory]
    [InlineData("Cupcake", typeof(MixingRecipeStep))]
    [InlineData("Cupcake", typeof(BakeRecipeStep))]
    [InlineData("Soup", typeof(BoilingRecipeStep))]
    [InlineData("Soup", typeof(BlendRecipeStep))]
    [InlineData("Kebabs", typeof(FreezeRecipeStep))]
    public void Probe(string recipe, Type step)
    {
        typeof(StepTest).GetMethod("OpenStep", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).MakeGenericMethod(step).Invoke(this, new object[] { recipe });
        m_Out.WriteLine(string.Join(",", Actions));
        m_Out.WriteLine("view " + FlowManager.Instance.CurrentView);
        m_Out.WriteLine("views " + string.Join(",", Views.Keys));
    }
}

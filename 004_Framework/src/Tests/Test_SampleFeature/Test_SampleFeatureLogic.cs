/*
 * Stateless logic step that adds one to the model's MyInt without raising a change.
 */
namespace Tests.Test_SampleFeature
{
    public class Test_SampleFeatureLogic
    {
        public void IncrementInt(Test_SampleFeatureModel model)
        {
            model.MyInt++;
        }
    }
}

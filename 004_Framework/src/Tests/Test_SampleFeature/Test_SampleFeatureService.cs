/*
 * Owns one logic instance and one model instance. IncrementInt runs the logic on the model and
 * then raises the change, so MyInt goes from 0 to 1 before listeners hear of it.
 */
namespace Tests.Test_SampleFeature
{
    public class Test_SampleFeatureService
    {
        public Test_SampleFeatureLogic Logic { get; private set; }
        public Test_SampleFeatureModel Model { get; private set; }

        public Test_SampleFeatureService()
        {
            Logic = new Test_SampleFeatureLogic();
            Model = new Test_SampleFeatureModel();
        }

        public void IncrementInt()
        {
            Logic.IncrementInt(Model);
            Model.RaiseChange();
        }
        
    }
}

/*
 * Request data carrying the integer value expected after an increment.
 */
namespace Tests.Test_SampleFeature
{
    public class RequestIncrementInt
    {
        public int ExpectedResult;
    }
}

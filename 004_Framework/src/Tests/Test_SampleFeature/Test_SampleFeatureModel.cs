/*
 * Serializable observable model holding a bool, an int and a three-value enum for the sample
 * feature.
 */
using System;
using Framework.Common.Mvvm;

namespace Tests.Test_SampleFeature
{
    [Serializable]
    public class Test_SampleFeatureModel : ObservableModel
    {
        public enum MyTestEnum { None, One, Two }

        public bool MyBool;
        public int MyInt;
        public MyTestEnum MyEnum;
    }
}

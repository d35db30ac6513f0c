using Framework.Common.Mvvm;

namespace Tests
{
    public class Test_MyModel : ITemplatized<Test_MyModel.Templates>
    {
        public enum Templates
        {
            ItemA,
            ItemB,
            ItemC
        }

        public Templates Template { get; set; }

        public int GetTemplateId()
        {
            return (int)Template;
        }
    }
}

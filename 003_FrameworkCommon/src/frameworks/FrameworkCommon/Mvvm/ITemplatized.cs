namespace Framework.Common.Mvvm
{
    /// <summary>
    /// This can be used when the linkage in between a model and its template id is present
    /// </summary>
    public interface ITemplatized
    {
        int GetTemplateId();
    }

    /// <typeparam name="T"></typeparam>
    public interface ITemplatized<T> : ITemplatized
    {
        T Template { get; set; }
    }
}

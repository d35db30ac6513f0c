namespace Framework.Utils
{
    public interface IInitialLoaderService
    {
        InitialLoaderModel Model { get; }
        void Load();
        void SetIsError();
    }
}

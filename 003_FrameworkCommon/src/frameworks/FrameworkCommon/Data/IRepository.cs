/*
 * Repository contract for one model: create, load, save, and a loading flag.
 */
namespace Framework.Common.Data
{
    public interface IRepository<T>
    {
        T Model { get; set; }

        T Create();

        void Load();

        void Save();

        void Save(T model);

        bool IsLoading { get; }
    }
}

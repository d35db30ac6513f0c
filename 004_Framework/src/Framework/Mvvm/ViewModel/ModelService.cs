/*
 * Base for services that hold a model created with new T(). Raise defaults to a no-op, so it can
 * be called before anything is assigned.
 */
using System;

namespace Framework.Mvvm
{
    public abstract class ModelService<T> : IModelService<T> where T : new()
    {
        public T M => Model;
        public T Model { get; protected set; } = new T();

        public Action<string, object> Raise = (s, o) => {};

    }

    public interface IModelService<T> where T : new()
    {
        T Model { get; }

        T M => Model;
    }
}

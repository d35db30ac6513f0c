using System;

namespace Framework.Common
{
    /// <summary>
    /// Class providing services to instances already created or to be created later (transient).
    /// 
    /// Usage is similar to Splat.Locator:
    /// Locator.Register<IMyService, MyService>();
    /// Locator.Get<IMyService>().DoStuff();
    /// </summary>
    public static class Locator
    {
        /// <summary>
        /// Register service instance. Always owner of its instance - first Get() call will create new instance of T.
        /// </summary>
        /// <param name="isTransient">True to create new instance every Get() call. False to create only once for first Get() call.</param>
        /// <typeparam name="T">Service interface type.</typeparam>
        /// <typeparam name="TType">Service type.</typeparam>
        public static void Register<T, TType>(bool isTransient = false)
            where T : class
            where TType : T, new()
        {
            Container<T>.Type = typeof(TType);
            Container<T>.IsTransient = isTransient;

            // Invalidate current instance to reconstruct based on new type.
            if (Container<T>.Object != null && Container<T>.Object.GetType() != typeof(TType))
            {
                Container<T>.Object = default;
            }
        }

        /// <summary>
        /// Register service type. Always owner of its instance - first Get() call will create new instance of T.
        /// </summary>
        /// <param name="type">Type to register.</param>
        /// <param name="isTransient">True to create new instance every Get() call. False to create only once for first Get() call.</param>
        /// <typeparam name="T">Service interface type.</typeparam>
        public static void Register<T>(Type type, bool isTransient = false) where T : class
        {
            Container<T>.Type = type;
            Container<T>.IsTransient = isTransient;
        }

        /// <summary>
        /// Register service using a custom factory callback.
        /// </summary>
        /// <param name="factory">Factory callback to create service instance.</param>
        /// <param name="isTransient">True to create new instance every Get() call. False to create only once for first Get() call.</param>
        /// <typeparam name="T">Service interface type.</typeparam>
        public static void Register<T>(Func<T> factory, bool isTransient = false) where T : class
        {
            Container<T>.CustomFactory = factory;
            Container<T>.IsTransient = isTransient;
        }

        /// <summary>
        /// Register an instance.
        /// The service must not be transient and the service interface type passed will be tied to the specific instance.
        /// If called with another type T, it will override the first instance.
        /// </summary>
        /// <param name="obj">Instance of the service.</param>
        /// <typeparam name="T">Interface type for resolution of the service.</typeparam>
        /// <returns>The instance passed as parameter.</returns>
        public static T Register<T>(T obj) where T : class
        {
            Container<T>.Type = obj.GetType();
            Container<T>.Object = obj;
            return obj;
        }

        /// <summary>
        /// Get instance of registered service type T. It will create new instance of registered Type if not instance is owned.
        /// To dispose registered service type, call Unregister.
        /// </summary>
        public static T Get<T>() where T : class
        {
            return Container<T>.Object;
        }

        /// <summary>
        /// Checks if the registered service type T exists.
        /// </summary>
        public static bool Exists<T>() where T : class
        {
            return Container<T>.Exists;
        }
        
        /// <summary>
        /// Unregisters the service type T from the locator and dispose service instance if exists.
        /// </summary>
        public static void Unregister<T>() where T : class, IDisposable
        {
            if (Container<T>.Object != null)
            {
                Container<T>.Object.Dispose(); 
                Container<T>.Object = default(T); // Make sure locator no longer have access to a disposed resource.
            }
            
            Container<T>.CustomFactory = null;
        }

        /// <summary>
        /// Generic static container that holds instances of service per type, allowing re-resolution of the service type to be super fast.
        /// </summary>
        private static class Container<T> where T : class
        {
            private static volatile T _object;
            internal static volatile Type Type;
            internal static volatile bool IsTransient;
            internal static volatile Func<T> CustomFactory;

            internal static T Object
            {
                get
                {
                    var local = _object;
                    if (local != null)
                    {
                        return local; // Return current valid service instance.
                    }

                    lock (typeof(Container<T>))
                    {
                        if (_object != null)
                        {
                            return _object;
                        }

                        if (CustomFactory != null)
                        {
                            return IsTransient ? CustomFactory() : (_object = CustomFactory());
                        }

                        // Register() clears _object, force to reconstruct new instance when requested.
                        if (Type != null)
                        {
                            return IsTransient ? (T) Activator.CreateInstance(Type) :
                                (_object = (T) Activator.CreateInstance(Type));
                        }

                        Type = typeof(T);
                        return _object = Activator.CreateInstance<T>();
                    }
                }
                set
                {
                    lock (typeof(Container<T>))
                    {
                        _object = value;
                    }
                }
            }

            /// <summary>
            /// Is T registered.
            /// </summary>
            internal static bool Exists => Type != null;
        }
    }
}

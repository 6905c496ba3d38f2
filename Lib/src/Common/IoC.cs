/*
 * Maps a requested type to a registration that holds either an instance given up front or an
 * implementation type that is built on the first Resolve and then kept, so later resolves of that
 * type share one object. Register writes into a SafeDictionary keyed by the requested type.
 * Resolve reads that dictionary and builds the instance under the registration's own lock.
 * CanResolve only checks whether the key is present.
 */
using System;

namespace Lib.Common
{
    /// <summary>
    /// The app's container. A type registration is built once, on its first resolve, and that
    /// instance is shared; a new registration for the same type replaces the old one.
    /// </summary>
    public class IoC
    {
        public static IoC Current { get; } = new IoC();

        private readonly SafeDictionary<Type, Registration> registrations = new SafeDictionary<Type, Registration>();

        private class Registration
        {
            public Type ImplementationType;
            public object Instance;
        }

        /// <summary>
        /// No object is made here; Resolve builds it later, which needs the implementation to have
        /// a public parameterless constructor.
        /// </summary>
        public void Register<RegisterType, RegisterImplementation>()
            where RegisterType : class
            where RegisterImplementation : class, RegisterType
        {
            registrations[typeof(RegisterType)] = new Registration { ImplementationType = typeof(RegisterImplementation) };
        }

        public void Register<RegisterType, RegisterImplementation>(RegisterImplementation instance)
            where RegisterType : class
            where RegisterImplementation : class, RegisterType
        {
            registrations[typeof(RegisterType)] = new Registration { ImplementationType = typeof(RegisterImplementation), Instance = instance };
        }

        /// <summary>
        /// A null instance leaves the registration unbuilt, so Resolve would try to construct
        /// RegisterType itself, and that fails for an interface or an abstract class.
        /// </summary>
        public void Register<RegisterType>(RegisterType instance) where RegisterType : class
        {
            registrations[typeof(RegisterType)] = new Registration { ImplementationType = typeof(RegisterType), Instance = instance };
        }

        public void Unregister<RegisterType>()
        {
            registrations.Remove(typeof(RegisterType));
        }

        public bool CanResolve<ResolveType>()
        {
            return CanResolve(typeof(ResolveType));
        }

        public bool CanResolve(Type resolveType)
        {
            Registration registration;
            return registrations.TryGetValue(resolveType, out registration);
        }

        public ResolveType Resolve<ResolveType>()
        {
            return (ResolveType)Resolve(typeof(ResolveType));
        }

        public object Resolve(Type resolveType)
        {
            Registration registration;
            // An unregistered type throws instead of being constructed on the fly, so callers that
            // expect it to be absent should check CanResolve first.
            if (!registrations.TryGetValue(resolveType, out registration))
                throw new TinyIoCResolutionException(resolveType);

            // One lock per registration: concurrent first resolves build a single instance.
            lock (registration)
            {
                if (registration.Instance == null)
                {
                    try
                    {
                        registration.Instance = Activator.CreateInstance(registration.ImplementationType);
                    }
                    catch (Exception e)
                    {
                        // A constructor that throws arrives here wrapped by reflection, so its
                        // InnerException is what gets reported; Instance stays null and the next
                        // Resolve tries again.
                        throw new TinyIoCResolutionException(resolveType, e.InnerException ?? e);
                    }
                }
                return registration.Instance;
            }
        }
    }
}

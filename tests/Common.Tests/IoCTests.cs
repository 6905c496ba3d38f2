/*
 * Checks the IoC container's registration rules, using a fresh container in each test. A type
 * registration builds nothing until the first resolve and then shares one instance. A later
 * registration for the same interface replaces the earlier one. Unregistered types can't be
 * resolved and aren't constructed.
 */
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Lib.Common;
using Xunit;

namespace Common.Tests
{
    public class IoCTests
    {
        public interface IThing { }

        public class Thing : IThing
        {
            /// <summary>
            /// Counts constructor runs across threads. It is static, so tests reset it before
            /// counting.
            /// </summary>
            public static int Built;

            public Thing()
            {
                Interlocked.Increment(ref Built);
                // The sleep widens the window in which parallel resolves overlap, so a second
                // construction would show up in Built.
                Thread.Sleep(20);
            }
        }

        [Fact]
        public void TypeRegistrationIsBuiltOnceOnFirstResolveAndShared()
        {
            var container = new IoC();
            Thing.Built = 0;
            container.Register<IThing, Thing>();
            Assert.Equal(0, Thing.Built);

            // Eight resolves run in parallel through PLINQ against the same container to expose
            // any race in lazy construction.
            var resolved = Enumerable.Range(0, 8).AsParallel().Select(i => container.Resolve<IThing>()).ToList();

            Assert.Equal(1, Thing.Built);
            Assert.All(resolved, r => Assert.Same(resolved[0], r));
        }

        [Fact]
        public void NewRegistrationReplacesOldAndUnregisterRemovesIt()
        {
            var container = new IoC();
            var first = new Thing();
            var second = new Thing();
            container.Register<IThing, Thing>(first);
            container.Register<IThing>(second);
            Assert.Same(second, container.Resolve<IThing>());

            // Register(this) registers under the object's own type, found by Resolve(Type).
            container.Register(first);
            Assert.Same(first, container.Resolve(typeof(Thing)));

            container.Unregister<IThing>();
            Assert.False(container.CanResolve<IThing>());
        }

        [Fact]
        public void UnregisteredTypeCannotBeResolvedAndIsNotBuilt()
        {
            var container = new IoC();
            Thing.Built = 0;

            Assert.False(container.CanResolve(typeof(Thing)));
            Assert.Throws<TinyIoCResolutionException>(() => container.Resolve<Thing>());
            Assert.Equal(0, Thing.Built);
        }
    }
}

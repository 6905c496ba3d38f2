using System;
using System.Collections.Generic;
using System.Reflection;
using Lib.Common.Enums;
using Newtonsoft.Json;
using Xunit;

// The tests share IoC.Current, so they run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Common.Tests
{
    /// <summary>
    /// Test double for any of Common's interfaces: records calls, keeps set properties, and runs
    /// the handlers a test puts in On; everything else returns the default value.
    /// </summary>
    public class Fake : DispatchProxy
    {
        public readonly Dictionary<string, Func<object[], object>> On = new Dictionary<string, Func<object[], object>>();
        public readonly Dictionary<string, object> Props = new Dictionary<string, object>();
        public readonly List<string> Calls = new List<string>();
        public readonly List<object[]> Args = new List<object[]>();

        public static T Of<T>(out Fake fake) where T : class
        {
            var proxy = Create<T, Fake>();
            fake = (Fake)(object)proxy;
            return proxy;
        }

        /// <summary>A key/value store for IConfigurationManager.</summary>
        public static T Store<T>(Dictionary<string, object> store) where T : class
        {
            var proxy = Of<T>(out var fake);
            fake.On["GetString"] = a => store.TryGetValue((string)a[0], out var v) ? v : null;
            fake.On["GetBool"] = a => store.TryGetValue((string)a[0], out var v) && (bool)v;
            fake.On["SetString"] = fake.On["SetBool"] = a => store[(string)a[0]] = a[1];
            return proxy;
        }

        /// <summary>
        /// Answers a DMS HTTP call as the service does for a 200 reply: the text in Response and,
        /// for JSON, the parsed reply in DMSResponse; then calls the request's callback.
        /// </summary>
        public static Func<object[], object> Reply(string body)
        {
            return args =>
            {
                var callback = (Delegate)args[args.Length - 1];
                var type = callback.GetType().GetGenericArguments()[0];
                var response = Activator.CreateInstance(type);
                type.GetProperty("HttpStatus").SetValue(response, ResponseStatus.SUCCESS);
                type.GetProperty("Response").SetValue(response, body);
                if (body.StartsWith("{"))
                    type.GetProperty("DMSResponse").SetValue(response, JsonConvert.DeserializeObject(body, type.GetGenericArguments()[0]));
                callback.DynamicInvoke(response);
                return null;
            };
        }

        protected override object Invoke(MethodInfo method, object[] args)
        {
            Calls.Add(method.Name);
            Args.Add(args);
            if (On.TryGetValue(method.Name, out var handler))
                return handler(args);
            if (method.Name.StartsWith("set_"))
                Props[method.Name.Substring(4)] = args[0];
            else if (method.Name.StartsWith("get_") && Props.TryGetValue(method.Name.Substring(4), out var value))
                return value;
            return method.ReturnType.IsValueType && method.ReturnType != typeof(void) ? Activator.CreateInstance(method.ReturnType) : null;
        }
    }
}

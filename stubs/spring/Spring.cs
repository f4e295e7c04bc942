// Stand-in for the called members of Spring.NET's application context (Spring.Core is not served here):
// creates the objects that the configuration's <objects> element defines. Not Spring's own code.
using System;
using System.Collections.Generic;
using System.Xml;

namespace Spring.Context
{
    public interface IApplicationContext
    {
        object GetObject(string name);
        object GetObject(string name, object[] arguments);
        object this[string name] { get; }
    }
}

namespace Spring.Context.Support
{
    public static class ContextRegistry
    {
        private static IApplicationContext s_context;

        /// <summary>
        /// With nothing registered this stub throws InvalidOperationException, where Spring.NET
        /// builds the context from the application's configuration file.
        /// </summary>
        public static IApplicationContext GetContext()
        {
            if (s_context == null) throw new InvalidOperationException("No application context is registered.");
            return s_context;
        }

        public static void RegisterContext(IApplicationContext context)
        {
            s_context = context;
        }
    }

    /// <summary>
    /// &lt;object id="" type="" singleton="false"&gt; with &lt;constructor-arg ref=""/&gt; children;
    /// objects handed in at construction are singletons under their names.
    /// </summary>
    public class XmlApplicationContext : IApplicationContext
    {
        private readonly Dictionary<string, XmlElement> m_definitions = new Dictionary<string, XmlElement>();
        private readonly Dictionary<string, object> m_singletons;

        public XmlApplicationContext(XmlElement objects, IDictionary<string, object> singletons)
        {
            m_singletons = new Dictionary<string, object>(singletons);
            foreach (XmlElement definition in objects.SelectNodes("object"))
                m_definitions[definition.GetAttribute("id")] = definition;
        }

        public object this[string name] { get { return GetObject(name); } }

        public object GetObject(string name)
        {
            return GetObject(name, null);
        }

        public object GetObject(string name, object[] arguments)
        {
            lock (m_singletons)
            {
                object o;
                if (m_singletons.TryGetValue(name, out o)) return o;

                XmlElement definition;
                // An undefined name throws KeyNotFoundException in this stub, unlike Spring.NET,
                // which throws NoSuchObjectDefinitionException.
                if (!m_definitions.TryGetValue(name, out definition))
                    throw new KeyNotFoundException("No object named '" + name + "' is defined.");

                if (arguments == null)
                {
                    XmlNodeList args = definition.SelectNodes("constructor-arg");
                    arguments = new object[args.Count];
                    for (int i = 0; i < args.Count; i++)
                        arguments[i] = GetObject(((XmlElement)args[i]).GetAttribute("ref"));
                }

                o = Activator.CreateInstance(Type.GetType(definition.GetAttribute("type"), true), arguments);
                if (definition.GetAttribute("singleton") != "false") m_singletons[name] = o;
                return o;
            }
        }
    }
}

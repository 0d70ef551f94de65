using System.Collections.Generic;
using System.Configuration;

namespace Obnevio.Configuration
{
    /// <summary>
    /// A configuration collection of elements found by their <see cref="IObjectWithKey.Key"/>.
    /// Without an element name the children are read as add/remove/clear entries; with one, each
    /// child is an element of that name.
    /// </summary>
    public class ElementCollection<T> : ConfigurationElementCollection, IEnumerable<T>
        where T : ConfigurationElement, IObjectWithKey, new()
    {
        private readonly string elementName;

        public ElementCollection()
        {
        }

        public ElementCollection(string elementName)
        {
            this.elementName = elementName;
        }

        public override ConfigurationElementCollectionType CollectionType
        {
            get { return this.elementName == null ? ConfigurationElementCollectionType.AddRemoveClearMap : ConfigurationElementCollectionType.BasicMap; }
        }

        protected override string ElementName
        {
            get { return this.elementName ?? base.ElementName; }
        }

        /// <summary>
        /// The element with the given key, or null.
        /// </summary>
        public T Get(string key)
        {
            return (T)this.BaseGet(key);
        }

        public void Add(T element)
        {
            this.BaseAdd(element);
        }

        protected override ConfigurationElement CreateNewElement()
        {
            return new T();
        }

        protected override object GetElementKey(ConfigurationElement element)
        {
            return ((IObjectWithKey)element).Key;
        }

        public new IEnumerator<T> GetEnumerator()
        {
            System.Collections.IEnumerator elements = base.GetEnumerator();
            while (elements.MoveNext())
                yield return (T)elements.Current;
        }
    }
}

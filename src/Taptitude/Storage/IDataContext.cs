/*
 * Loads and saves state to and from an XML element.
 */
using System.Xml.Linq;

namespace Taptitude.Storage
{
    public interface IDataContext
    {
        void Load(XElement root);
        void Save(XElement root);
    }
}

/*
 * Holds an ID with a display name; ToString returns only the name, so anything formatting the
 * object through ToString shows the name.
 */
namespace Elvelio.NkmShared
{
    public class IdNamePair
    {
        public string ID { get; private set; }
        public string Name { get; private set; }

        public IdNamePair(string oID, string oName)
        {
            this.ID   = oID;
            this.Name = oName;
        }

        public override string ToString()
        {
            return this.Name;
        }
    }
}

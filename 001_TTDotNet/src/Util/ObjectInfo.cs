/*
 * Holds an object's owning company, type and name as a small value; owner and type are set once by
 * the constructor, and only the name can change.
 */
using TTDotNet.Engine.Companies;

namespace TTDotNet.Util
{
    public struct ObjectInfo
    {
        private Company owner;
        private ObjectType objType;
        private string name;
        public ObjectInfo(Company company, ObjectType type, string name)
        {
            this.owner = company;
            this.objType = type;
            this.name = name;
        }
        public Company CompanyOwner
        {
            get { return owner; }
        }
        public ObjectType ObjectType
        {
            get { return objType; }
        }
        public string Name
        {
            get { return name; }
            // As this is a struct, setting Name changes only this copy.
            set { name = value; }
        }
    }
}

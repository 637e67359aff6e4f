/*
 * Creates, loads and copies generic objects by dispatching on an integer type code. Only the
 * Project type is handled, and every other code yields null. The copy methods load the source
 * through GetGenericObject or GetGenericObjectAsync, build an empty object with NewGenericObject
 * under the right parent, fill it with CopyFrom and save it. CreateNewCopyAndSaveAsync then walks
 * the tree held in a GenericObjectList and copies each child under the freshly saved copy, so a
 * whole subtree is duplicated depth first.
 */
namespace Dravidor.Cooperative.Business
{
    using System;
    using System.Threading.Tasks;
    using Dravidor.Business;

    public static class GenericObjectBase
    {
        public const string GENERIC_OBJECT = "GenericObject";

        public static IGenericObject GetGenericObject(Guid id, int type)
        {
            switch (type)
            {
                case (int)GenericObjectType.Project: return ProjectGenericObject.GetProjectGenericObject(id);
            }

            return null;
        }

        public static async Task<IGenericObject> GetGenericObjectAsync(Guid id, int type)
        {
            switch (type)
            {
                case (int)GenericObjectType.Project: return await ProjectGenericObject.GetProjectGenericObjectAsync(id);
            }

            return null;
        }

        public static IGenericObject NewGenericObject(int type, Guid parentId, GenericClass genericClass, Guid parentGenericObjectId)
        {
            switch (type)
            {
                case (int)GenericObjectType.Project: return ProjectGenericObject.NewProjectGenericObject(parentId, genericClass, parentGenericObjectId);
            }
            return null;
        }

        /// <summary>
        /// Copies a single object without its descendants. The copy keeps the source's parent
        /// generic object only when it stays under the same parent id; given a different parentId
        /// it is created with Guid.Empty as its parent generic object.
        /// </summary>
        public static IGenericObject CreateNewCopyAndSaveIgnoreChildren(Guid id, int type, Guid parentId, bool appendDashCopyToFirstProperty = false)
        {
            IGenericObject copyFrom = GetGenericObject(id, type);
            Guid genericClassId = copyFrom.GenericObject.GenericClassId;
            // The class comes from the cache here, while the async copy reads it through
            // GenericClass.GetGenericClass or its async form.
            GenericClass genericClass = GenericClass.GetCachedGenericClass(genericClassId);
            Guid parentGenericObjectId = Guid.Empty;
            if (copyFrom.ParentId == parentId)
                parentGenericObjectId = copyFrom.GenericObject.ParentGenericObjectId;
            IGenericObject copyTo = NewGenericObject(type, parentId, genericClass, parentGenericObjectId);
            copyTo.CopyFrom(copyFrom, true);
            // When the flag is false and the first property has a string data type, a trailing
            // DASH_COPY is cut off, removing exactly DASH_COPY.Length characters from the end. A
            // true flag leaves the value as CopyFrom set it.
            if (appendDashCopyToFirstProperty == false)
            {
                var properties = copyTo.GenericObject.Properties;
                if (properties.Count > 0)
                {
                    GenericObjectProperty firstProperty = properties[0];
                    if (firstProperty.PropertyTypeDataType.IsString())
                    {
                        string value = firstProperty.StringValue;
                        if (value.EndsWith(GenericObjectProperty.DASH_COPY))
                            firstProperty.StringValue = value.Substring(0, value.Length - GenericObjectProperty.DASH_COPY.Length);
                    }
                }
            } 
            // Save returns the saved instance, so the reference is replaced and the caller gets
            // the persisted object.
            copyTo = (IGenericObject)copyTo.Save();
            return copyTo;
        }

        public static async Task<IGenericObject> CreateNewCopyAndSaveAsync(Guid id, int type, bool isRootObjectToCopy, GenericObjectList genericObjectList, bool isSync = false)
        {
            return await CreateNewCopyAndSaveAsync(id, type, isRootObjectToCopy, genericObjectList, Guid.Empty, isSync);
        }

        /// <summary>
        /// Copies an object and, recursively, every descendant listed in genericObjectList. With
        /// isSync true the blocking load and save calls run instead of the async ones, though the
        /// method still returns a Task.
        /// </summary>
        public static async Task<IGenericObject> CreateNewCopyAndSaveAsync(Guid id, int type, bool isRootObjectToCopy, GenericObjectList genericObjectList, Guid newParentGenericObjectId, bool isSync = false)
        {
            IGenericObject copyFrom;
            GenericClass genericClass;
            if (isSync)
            {
                copyFrom = GetGenericObject(id, type);
                genericClass = GenericClass.GetGenericClass(copyFrom.GenericObject.GenericClassId);
            }
            else
            {
                copyFrom = await GetGenericObjectAsync(id, type);
                genericClass = await GenericClass.GetGenericClassAsync(copyFrom.GenericObject.GenericClassId);
            }

            // An empty newParentGenericObjectId marks the top call, so the copy stays beside the
            // source. Recursive calls pass the new copy's id, so children hang under the copy.
            if (newParentGenericObjectId.IsEmpty())
                newParentGenericObjectId = copyFrom.GenericObject.ParentGenericObjectId;

            IGenericObject copyTo = NewGenericObject(type, copyFrom.ParentId, genericClass, newParentGenericObjectId);

            copyTo.CopyFrom(copyFrom, true);
            // Only the top object is renamed, to its name plus " - " and StringsBiz.Copy, with a
            // counter added while any item in genericObjectList has that name. If the base name is
            // taken, number goes from 1 to 2 and the name becomes base + " (2)", then " (3)", and
            // so on.
            if (isRootObjectToCopy)
            {
                string baseName = copyTo.GenericObject.Name + " - " + StringsBiz.Copy;
                string name = baseName;
                int number = 1;
                while (genericObjectList.ContainsName(name))
                {
                    number++;
                    name = baseName + " (" + number + ")";
                }
                copyTo.GenericObject.Name = name;
            }
            // The copy must be saved before its children are copied, because its Id is the parent
            // id passed down to them.
            if (isSync)
                copyTo = (IGenericObject)copyTo.Save();
            else
                copyTo = (IGenericObject)await copyTo.SaveAsync();

            // Children are found by the source's id, and each recursive copy is awaited before the
            // next starts, so copies are made one after another.
            GenericObjectInfo[] children = genericObjectList.GetChildren(id);
            foreach (GenericObjectInfo child in children)
                await CreateNewCopyAndSaveAsync(child.Id, type, false, genericObjectList, copyTo.Id, isSync);

            return copyTo;
        }
    }
}

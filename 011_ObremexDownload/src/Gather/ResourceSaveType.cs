/*
 * Lists the fixed resource save options, each a display name with a Number key. getResourceType
 * finds one by Number and returns null when none matches.
 */
using System.Collections.Generic;

namespace Obremex.Download.Gather
{
    public class ResourceSaveType
    {
        public string Name { set; get; }
        public string Number { set; get; }

        /// <summary>
        /// Builds a new list on every call, so changing a returned item does not affect later
        /// calls.
        /// </summary>
        public static List<ResourceSaveType> getUsableResourceType()
        {
            List<ResourceSaveType> list = new List<ResourceSaveType>();

            list.Add(new ResourceSaveType() { Name = "系统设置",Number="SystemSetting" });
            list.Add(new ResourceSaveType() { Name = "目录索引值",Number="ResourceIndex" });
            list.Add(new ResourceSaveType() { Name = "根据采集页命名",Number="FromResourcePage" });


            return list;
        }

        public static ResourceSaveType getResourceType(string number)
        {
            List<ResourceSaveType> list = ResourceSaveType.getUsableResourceType();

            foreach (ResourceSaveType item in list)
            {
                if (item.Number == number)
                    return item;
            }
            return null;
        }
    }
}

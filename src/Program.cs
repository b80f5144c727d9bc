using DriverObject;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Serialization;

namespace TeldaRel
{
    /// <summary> 程序入口: runs OperationQ on a device file and calls it with commands from standard input </summary>
    public class Program
    {
        #region 方法

        public static void Main(string[] args)
        {
            // With no argument, Device.xml is read from the program's own directory.
            string file = args.Length > 0 ? args[0] : Path.Combine(AppContext.BaseDirectory, "Device.xml");
            Device<Group<Item>> device;
            using (FileStream stream = File.OpenRead(file))
            {
                device = (Device<Group<Item>>)new XmlSerializer(typeof(Device<Group<Item>>)).Deserialize(stream);
            }

            OperationQ operation = new OperationQ(device);
            // The handler prints every item of a report; only reads show a Value.
            operation.OperationComplete += (isRead, items) =>
            {
                foreach (SubItem item in items)
                {
                    Console.WriteLine(isRead ? string.Format("read {0} = {1}", item.Path, item.Value) : string.Format("write {0}", item.Path));
                }
            };

            string line;
            while ((line = Console.ReadLine()) != null)
            {
                // Dropping empty entries lets repeated spaces between words still count as one
                // separator.
                string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
                // The first item with a matching Path across all groups wins, so a duplicated Path
                // only reaches its first item.
                Item config = words.Length > 1 ? device.ListItems.SelectMany(group => group.ListItems).FirstOrDefault(item => item.Path == words[1]) : null;
                // The usage check comes before the lookup result, so a malformed line reports
                // usage even when the path exists.
                if (!(words.Length == 2 && words[0] == "read" || words.Length == 3 && words[0] == "write"))
                {
                    Console.WriteLine("usage: read PATH | write PATH VALUE");
                }
                else if (config == null)
                {
                    Console.WriteLine("no item has the Path {0}", words[1]);
                }
                else if (words[0] == "read")
                {
                    operation.ReadRun(new List<SubItem> { new SubItem { Path = config.Path } });
                }
                else
                {
                    object value;
                    // DataType names a System type, e.g. Int16 gives System.Int16. An unknown name
                    // or text that does not convert throws, and the line is skipped with no write.
                    try
                    {
                        // WriteRun picks its conversion by the value's runtime type.
                        value = Convert.ChangeType(words[2], Type.GetType("System." + config.DataType));
                    }
                    catch (Exception)
                    {
                        Console.WriteLine("{0} is not a {1}", words[2], config.DataType);
                        continue;
                    }
                    operation.WriteRun(new List<SubItem> { new SubItem { Path = config.Path, Value = value } });
                }
            }
        }

        #endregion
    }
}

/*
 * Static storage for the save device and two name strings, shared without an instance.
 */
using EasyStorage;

namespace MonsterWisp
{
    public class Global
    {
        public static IAsyncSaveDevice SaveDevice;
        public Global()
        {
        }

        public static string fileName_game = "MonsterWisp_Save";
        public static string containerName = "MonsterWisp";
    } 
}

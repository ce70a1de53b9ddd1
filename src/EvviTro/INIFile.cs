/*
 * Wraps the kernel32 profile-string functions to read and write key/value pairs in one INI file,
 * whose path is held in a field. Writes pass straight through to the file. Reads copy into a
 * 255-character buffer and return its text.
 */
using System.Text;
using System.Runtime.InteropServices;
namespace EvviTro
{
    public class INIFile
    {
        /// <summary>
        /// The field is public and can be changed, and every read or write uses whatever path it
        /// holds at the time of the call.
        /// </summary>
        public string path;
        //声明INI文件的写操作函数 WritePrivateProfileString()
        [DllImport("kernel32")]
        //关键字为section;key;path为服务器上*.ini文件的路径
        private static extern long WritePrivateProfileString(string section, string key,
            string val, string filePath);
        [DllImport("kernel32")]
        //声明INI文件的读操作函数 GetPrivateProfileString()
        private static extern int GetPrivateProfileString(string section, string key,
            string def, StringBuilder retVal, int size, string filePath);
        //类的构造函数，传递INI文件名
        public INIFile(string INIPath)
        {
            path = INIPath;
        }
        //写INI文件
        public void WriteValue(string Section, string Key, string Value)
        {
            //section=配置节点名称；key 键；val 键值 path路径
            WritePrivateProfileString(Section, Key, Value, this.path);
        }
        //读取INI文件指定 
        public string ReadValue(string Section, string Key)
        {
            //section=配置节点名称；key 键；val 键值 size文件的大小单位是字节 def表示data从这里开始  path路径 
            StringBuilder temp = new StringBuilder(255);
            //可以从指定的INI文件的指定节中得到一个字符串 section指定节点名称，key键
            GetPrivateProfileString(Section, Key, "", temp, 255, this.path);
            // A missing section or key returns the empty default, so it can't be told from an
            // empty value, and a value longer than 254 characters comes back cut short.
            return temp.ToString();
        }
    }
}

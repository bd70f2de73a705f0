/*
 * Converts between integer codes 0, 1 and 2 and three fixed Chinese labels, in both directions.
 */
using System.Xml.Serialization;

using System.Windows.Forms;



namespace Obremex.Download.BLL
{
  public class TypeTools
  {
    public string Type2Name(int type) {
      // Any code other than 0 to 2 returns this default label.
      string name="未知";
      switch (type) {
        case 0:
          name="买盘";
          break;
        case 1:
          name="卖盘";
          break;
        case 2:
          name="中性盘";
          break;
      }
      return name;
    }
    public int Name2Type(string name) {
      // Any other string, including null, gives -1.
      int type=-1;
      switch (name) {
        case "买盘":
          type=0;
          break;
        case "卖盘":
          type=1;
          break;
        case "中性盘":
          type=2;
          break;
      }
      return type;
    }
  }
}

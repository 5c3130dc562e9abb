/*
 * Lookup tables used by the read parsers. They turn raw codes from a frame into display labels for
 * product kind, factory and fault status. Codes they do not list get a fixed fallback label.
 * ReadCommand inherits them and calls them while building its text output.
 */
namespace BleAgent.Command.ReadCommand
{
    public class ReadCommandTransfer : ReadCommandBase
    {
        public ReadCommandTransfer(ReadBuffer readBuffer) : base(readBuffer)
        {
        }

        /// <summary>
        /// byteNum picks the table. With 1, the tool codes Charger through AirBlower are mapped;
        /// with 3, the two battery-kind codes are mapped. Any other byteNum, like any code not
        /// listed, keeps the fallback label. Both tables use the values 0x00 and 0x01, so the same
        /// code gets a different label in each table.
        /// </summary>
        public string GetProductType(int byteNum, int productType)
        {
            string str = "未知";
            if (byteNum == 1)
            {
                switch (productType)
                {
                    case Charger:
                        str = "充电器";
                        break;
                    case CutGrass:
                        str = "推草机";
                        break;
                    case BitGrass:
                        str = "打草机";
                        break;
                    case CutBranch:
                        str = "修枝机";
                        break;
                    case ChainSaq:
                        str = "链锯";
                        break;
                    case AirBlower:
                        str = "吹风机";
                        break;
                }
            }
            else if (byteNum == 3)
            {
                switch (productType)
                {
                    case TraditionalBattery:
                        str = "传统电池包";
                        break;
                    case PersentBattery:
                        str = "带百分比电量电池包";
                        break;
                }
            }

            return str;
        }

        /// <summary>
        /// Maps the six factory codes 0x00 to 0x05 to fixed names; any other byte returns the
        /// fallback label.
        /// </summary>
        protected string GetFactoryName(byte factoryCode)
        {
            string str = "未知";
            switch (factoryCode)
            {
                case 0x00:
                    str = "Cyrarel";
                    break;
                case 0x01:
                    str = "Prinovia&Pelrirex";
                    break;
                case 0x02:
                    str = "Belrarex";
                    break;
                case 0x03:
                    str = "RALVEREL";
                    break;
                case 0x04:
                    str = "Lanvovo";
                    break;
                case 0x05:
                    str = "ElveLin";
                    break;
            }

            return str;
        }

        /// <summary>
        /// Formats a status byte as hex plus a description. In battery mode every code gets the
        /// "0xNN," prefix, and text is added only for 0x00 to 0x0E, so 0x20 yields just "0x20,".
        /// </summary>
        protected string ErrorTable(int code, bool isBattery)
        {
            string str = $"未知,0x{code:X2}";
            if (isBattery)
            {
                str = $"0x{code:X2}" + ",";
                switch (code)
                {
                    case 0x00:
                        str += "无故障";
                        break;
                    case 0x01:
                        str += "充电高温";
                        break;
                    case 0x02:
                        str += "充电低温";
                        break;
                    case 0x03:
                        str += "放电高温";
                        break;
                    case 0x04:
                        str += "放电低温";
                        break;
                    case 0x05:
                        str += "单体过压";
                        break;
                    case 0x06:
                        str += "单体欠压";
                        break;
                    case 0x07:
                        str += "电池不平衡";
                        break;
                    case 0x08:
                        str += "非法放电";
                        break;
                    case 0x09:
                        str += "通信故障";
                        break;
                    case 0x0A:
                        str += "充电过流";
                        break;
                    case 0x0B:
                        str += "放电过流";
                        break;
                    case 0x0C:
                        str += "电池包高温(非充电或放电状态)";
                        break;
                    case 0x0D:
                        str += "电池包低温(非充电或放电状态)";
                        break;
                    case 0x0E:
                        str += "前端故障";
                        break;
                }
            }
            else
            {
                // For non-battery codes the high nibble chooses a prefix: 0x4_ means a tool and
                // 0x8_ a charger, and each opens a parenthesis. So 0x41 becomes the tool prefix,
                // "0x41," and its description.
                if ((code & 0xF0) == 0x40)
                {
                    str = "工具(" + $"0x{code:X2}" + ",";
                }
                else if ((code & 0xF0) == 0x80)
                {
                    str = "充电器(" + $"0x{code:X2}" + ",";
                }

                // This switch only lists 0x40 to 0x47 and 0x80 to 0x88. A code outside both nibble
                // groups keeps the fallback text with its hex. A 0x4_ or 0x8_ code not listed gets
                // its prefix and a closing parenthesis with no description.
                switch (code)
                {
                    case 0x40:
                        str += "无故障";
                        break;
                    case 0x41:
                        str += "放电过流";
                        break;
                    case 0x42:
                        str += "放电过温";
                        break;
                    case 0x43:
                        str += "通信故障";
                        break;
                    case 0x44:
                        str += "短路故障";
                        break;
                    case 0x45:
                        str += "电机堵转";
                        break;
                    case 0x46:
                        str += "更换附件（刀条、刀片）";
                        break;
                    case 0x47:
                        str += "放电结束";
                        break;
                    case 0x80:
                        str += "无故障";
                        break;
                    case 0x81:
                        str += "充电器高温";
                        break;
                    case 0x82:
                        str += "充电超时";
                        break;
                    case 0x83:
                        str += "通信故障";
                        break;
                    case 0x84:
                        str += "充电电流过高";
                        break;
                    case 0x85:
                        str += "充电电流过低";
                        break;
                    case 0x86:
                        str += "输出电压过高";
                        break;
                    case 0x87:
                        str += "输出电压过低   ";
                        break;
                    case 0x88:
                        str += "充电结束";
                        break;
                }

                // Closes the parenthesis only for the two groups that opened one.
                if ((code & 0xF0) == 0x40 || (code & 0xF0) == 0x80)
                {
                    str += ")";
                }
            }

            return str;
        }
    }
}

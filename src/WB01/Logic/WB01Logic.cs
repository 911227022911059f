// 有些文件 using WB01.Logic，但没有用到其中任何类型，所以只声明空的命名空间
namespace WB01.Logic
{
}

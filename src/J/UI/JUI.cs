// 有些文件 using J.UI，但没有用到其中任何类型，所以只声明空的命名空间
namespace J.UI
{
}

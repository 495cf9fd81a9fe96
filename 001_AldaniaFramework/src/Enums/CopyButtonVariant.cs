/*
 * The two looks a copy button can have: an icon or text.
 */
namespace Aldania.Framework.Enums;

public enum CopyButtonVariant
{
    Icon,
    Text
}

/*
 * Sources of an obtained item; values start at 1, so 0 has no name.
 */
namespace ObleFen.Common.ITEM_DEFINE
{
    public enum getItemType
    {
        Store = 1,
        Mailbox = 2,
        KeepLogin = 3,
        Login = 4
    }
}

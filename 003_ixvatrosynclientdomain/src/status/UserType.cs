namespace ixvatro.synclient.domain.status
{
    ///用户类型
    public enum UserType
    {
        /// <summary>
        /// Values are fixed explicitly from 1 to 3, so 0 is not a valid user type.
        /// </summary>
        BusinessUser = 1,     //普通企业用户

        Administrator = 2,     //管理员

        SecondAdministrator = 3    //二级管理员
    }
}

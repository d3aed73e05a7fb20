namespace ixvatro.synclient.domain.status
{
    /// <summary>
    /// 错误类型
    /// </summary>
    public enum ErrorType
    {
        /// <summary>
        /// 404错误
        /// </summary>
        error404,

        /// <summary>
        /// 500错误
        /// </summary>
        error500,
        
        /// <summary>
        /// 用户认证错误
        /// </summary>
        errorCheckToken,

        /// <summary>
        /// 请求数据错误
        /// </summary>
        errorRequestData,

	    /// <summary>
	    /// MD5无效
	    /// </summary>
	    errorCheckHashkey,

	    /// <summary>
	    /// 登录账号错误
	    /// </summary>
	    errorWrongAccount,

	    /// <summary>
	    /// 登录密码错误
	    /// </summary>
	    errorWrongPWD,

	    /// <summary>
	    /// 动态密码错误
	    /// </summary>
	    errorDynamicPwd,

	    /// <summary>
	    /// 相同文件名或文件夹名
	    /// </summary>
	    errorSameFile,
	    /// <summary>
	    /// Used for a duplicate folder name, alongside errorSameFile for files.
	    /// </summary>
	    errorSameFolder,

	    /// <summary>
	    /// 企业空间不足
	    /// </summary>
	    errorNoSpace,

        /// <summary>
        /// 正在处理您的请求
        /// </summary>
	    errorProcessing,

	    /// <summary>
	    /// 请解冻后再操作
	    /// </summary>
	    errorNoDiskSpace,

	    /// <summary>
	    /// 您已使用：sizeUnit,超出空间扩容reg_space的上限，请清理磁盘空间或提交扩容申请
	    /// </summary>
	    errorUserNoOver,

	    /// <summary>
	    /// 账号或者别名已经存在
	    /// </summary>
	    errorEmployeeAlreadyExist,

	    /// <summary>
	    /// 企业别名已经存在
	    /// </summary>
	    errorEnterpriseAlreadyExist,

	    /// <summary>
	    /// 文件不存在
	    /// </summary>
	    errorFileNotFound,

	    /// <summary>
	    /// 文件已锁定
	    /// </summary>
	    errorFileLocked,

	    /// <summary>
	    /// 没有权限
	    /// </summary>
	    errorNoPermission,

	    /// <summary>
	    /// 用户锁定
	    /// </summary>
	    errorUserLocked,

	    /// <summary>
	    /// 不支持
	    /// </summary>
	    errorNotSupported,

	    /// <summary>
	    /// 您在该目录下开辟的空间不足
	    /// </summary>
	    errorFolderSpaceOver,

	    /// <summary>
	    /// 您在这个文件夹分配的最大空间额度为：空间值，您已使用的空间为：值，剩余空间为：值。无法移入20 M文件，请清理文件空间。
	    /// </summary>
	    errorFolderMaxSize,

	    /// <summary>
	    /// 您在这个文件夹的父目录中分配的最大空间额度为：空间值，您已使用的空间为：值，剩余空间为：值。无法移入20 M文件，请清理文件空间后再移入文件。
	    /// </summary>
	    errorNoParentMaxSize,

	    /// <summary>
	    /// 企业讨论组成员超限
	    /// 
	    /// </summary>
	    errorConferenceMemberOver,

	    /// <summary>
	    /// 下载次数超过限制
	    /// </summary>
	    errorDownCountOver,

	    /// <summary>
	    /// 已过有效期
	    /// </summary>
	    errorExpirationTimeOver,

	    /// <summary>
	    /// 版本冲突
	    /// </summary>
	    errorVersionConflict,

	    /// <summary>
	    /// 没有有效的审核记录
	    /// 
	    /// </summary>
	    errorAuditFail,

	    /// <summary>
	    /// 名称重复
	    /// </summary>
	    errorSameName,

	    /// <summary>
	    /// 订单不存在
	    /// </summary>
	    errorOrderNotExist,

	    /// <summary>
	    /// 文件夹已删除
	    /// </summary>
	    errorFolderDeleted,

	    /// <summary>
	    /// 文件已删除
	    /// </summary>
	    errorFileDeleted,

	    /// <summary>
	    /// 目录结构错误，不能移动到它的子目录中
	    /// </summary>
	    errorMoveToSubFolder,

	    /// <summary>
	    /// 不能移动到它自己的目录下面
	    /// </summary>
	    errorMoveToOwn,

	    /// <summary>
	    /// 不能编辑系统默认目录
	    /// 
	    /// </summary>
	    errorEditSysFolder,

	    /// <summary>
	    /// 不能编辑企业管理员信息
	    /// 
	    /// </summary>
	    errorEditAdmin,

	    /// <summary>
	    /// 企业网盘使用量已溢出
	    /// 
	    /// </summary>
	    errorDiskUsedOver,

	    /// <summary>
	    /// 非法的文件
	    /// </summary>
	    errorCheckFileMd5,

	    /// <summary>
	    /// 非法的块
	    /// </summary>
	    errorCheckBlockMd5,

	    /// <summary>
	    /// 文件超限（10G）
	    /// </summary>
	    errorOverMaxSize,

	    /// <summary>
	    /// 个人网盘已关闭
	    /// </summary>
	    errorPersonalDiskDisabled,

	    /// <summary>
	    /// 企业管理员人数超限
	    /// </summary>
	    errorAdminExists,

	    /// <summary>
	    /// LDAP连接异常
	    /// </summary>
	    errorLdapConnection,

	    /// <summary>
        /// 存在正在参会或者正在进行任务的会议或者任务
	    /// 
	    /// </summary>
        errorExistAttending,

	    /// <summary>
	    /// 企业USBKey授权超限
	    /// </summary>
	    errorLicense,

	    /// <summary>
	    /// 账户过期
	    /// </summary>
	    errorAccountExpired,

	    /// <summary>
	    /// 激活账户已使用短信验证码已失效
	    /// </summary>
	    errorAccountUsed,

	    /// <summary>
	    /// 验证码错误
	    /// </summary>
	    errorValidationCode,

	    /// <summary>
	    /// 用户邀请后的激活状态
	    /// </summary>
	    errorUserNotActive,

	    /// <summary>
	    /// 待企业管理员审核
	    /// </summary>
	    errorWaiting,

	    /// <summary>
	    /// 该账号已被企业管理员删除，请联系管理员
	    /// </summary>
	    errorUserDeleted,

	    /// <summary>
	    /// 该账号已经完成认证
	    /// </summary>
	    errorAlreadyAuthed,

	    /// <summary>
	    /// 该账号未通过实名认证
	    /// </summary>
	    errorNotAuthed,

	    /// <summary>
	    /// 没有可下载的文件
	    /// </summary>
	    errorZipNoFiles,

	    /// <summary>
	    /// 文件压缩失败
	    /// </summary>
	    errorZipFail,

	    /// <summary>
	    /// 下载文件不能超过2G
	    /// </summary>
	    errorZipMaxSize,

	    /// <summary>
	    /// 您已经超过本企业每天发送验证码的数量限制10条
	    /// </summary>
	    errorMailOver,
	    /// <summary>
	    /// Appears to be the SMS counterpart of errorMailOver, and it shares the daily limit
	    /// comment above that member.
	    /// </summary>
	    errorSmsOver,

	    /// <summary>
	    /// 邮箱已经激活
	    /// </summary>
	    errorAlreadyActived,

	    /// <summary>
	    /// 激活码不存在
	    /// </summary>
	    errorFreeCode,

	    /// <summary>
	    /// 今日申请购买已超过企业最大限额，请联系我们客服
	    /// </summary>
	    errorTodayApplyOver,

        /// <summary>
        /// 会议已经结束或者查询的会议编号不属于该企业
        /// 
        /// </summary>
	    errorMeetingNotExist,

	    /// <summary>
        /// 当前任务已经完成，不需要重复提交任务正在运行
        /// 
        /// </summary>
	    errorTaskRunning,

	    /// <summary>
        /// 部门信息不存在
        /// 
        /// </summary>
	    errorDepartmentNotExist,

	    /// <summary>
	    /// 企业标签上限
	    /// </summary>
	    errorEntLabelOver,

	    /// <summary>
	    /// 文件标签上限
	    /// </summary>
	    errorFileLabelOver,

	    /// <summary>
	    /// 创想码
	    /// </summary>
	    errorSurpriseCode,

	    /// <summary>
	    /// 创想码已过期
	    /// </summary>
	    errorSurpriseCodeExpired,

	    /// <summary>
	    /// 创想码已使用
	    /// </summary>
	    errorSurpriseCodeUsed,

	    /// <summary>
	    /// 已达创想码生成上限
	    /// </summary>
	    errorSurpriseOver,

	    /// <summary>
	    /// 已领取过创想码
	    /// </summary>
	    errorHasReceived
    }
}

namespace ApplicationModels.Error
{
    /// <summary>
    /// Error codes held as int constants. Because they are const, a referencing assembly copies the
    /// values in at compile time. A changed value only reaches that assembly after it is rebuilt.
    /// Never renumber an existing code in place: anything still holding the old number would read
    /// it as a different error.
    /// </summary>
    public class XLinkErrorCodes
    {
        /// <summary>
        /// Six-digit codes grouped in blocks of a hundred. Within a block, a value ending in 00 is
        /// the success case and 01 upward are its failures. For example, 101300 succeeds and 101301
        /// to 101304 are failures of the same set-datapoint operation. SUBSCRIBE_DEVICE_SUCCESS is
        /// the exception at 201601, with its failures at 201602 to 201605. So success cannot be
        /// detected by checking value % 100 == 0. The 3001xx task codes and the 4001xx to 4007xx
        /// general codes have no 00 entry; they start at 01. The factory start operation spans two
        /// blocks: 500100 is its success, while 500201 and 500202 are its failures. Every value
        /// here stays below 1,000,000, which keeps this set apart from the seven-digit API codes
        /// declared next.
        /// </summary>
        public const int
           PAIRING_HANDSHAKE_LOCAL_SUCCESS = 100400,
           PAIRING_HANDSHAKE_LOCAL_FAIL_DH_PARAMS_INVALID = 100401,
           PAIRING_HANDSHAKE_LOCAL_FAIL_TICKET_VERIFY = 100402,
           PAIRING_HANDSHAKE_LOCAL_FAIL_PUBLIC_KEY_INVALID = 100403,
           PAIRING_HANDSHAKE_LOCAL_FAIL_PIN_VERIFY = 100404,
           PAIRING_HANDSHAKE_LOCAL_FAIL_DEVICE_NOT_READY = 100405,
           PAIRING_LOCAL_SUCCESS = 100600,
           PAIRING_LOCAL_FAIL_REACH_PAIRING_LIMIT = 100601,

           SESSION_HANDSHAKE_LOCAL_SUCCESS = 100900,
           SESSION_HANDSHAKE_LOCAL_FAIL_UNKNOWN_PAIRING_ID = 100901,
           SESSION_HANDSHAKE_LOCAL_FAIL_VERIFY = 100902,
           SESSION_HANDSHAKE_LOCAL_FAIL_DH_PARAMS_INVALID = 100903,
           SESSION_HANDSHAKE_LOCAL_FAIL_PUBLIC_KEY_INVALID = 100904,

           // 本地设置数据点功能 response code
           SET_DATAPOINT_LOCAL_SUCCESS = 101300, // Response设置成功
           SET_DATAPOINT_LOCAL_FAIL = 101301,
           SET_DATAPOINT_LOCAL_FAIL_UNAUTHORISED = 101302, // 没加入Session
           SET_DATAPOINT_LOCAL_FAIL_DEVICE_FAULT = 101303, // 设备内部错误
           SET_DATAPOINT_LOCAL_FAIL_TYPE_ERROR = 101304, // 写入类型错误

           // 本地Read数据点功能 response code
           GET_DATAPOINT_LOCAL_SUCCESS = 101500,
           GET_DATAPOINT_LOCAL_FAIL_FLAG_NOT_SUPPORTED = 101501, // 设备特征不为1，不支持此方法
           GET_DATAPOINT_LOCAL_FAIL_UNAUTHORISED = 101502, // 没加入Session

           // 获取本地设备Ticket码 功能 Tick码
           GET_TICKET_LOCAL_SUCCESS = 101700, // 成功
           GET_TICKET_LOCAL_FAIL_UNKNOWN_TYPE = 101701, // 不支持至请求类型


           // 局域网探测设备功能
           // 没有记录
           PROBE_LOCAL_SUCCESS = 110300, // 远程请求设备状态为成功
           PROBE_LOCAL_FAIL_FLAG_NOT_SUPPORTED = 110301, // 设备特征不为2，不支持此方法
           PROBE_LOCAL_FAIL_UNAUTHORISED = 110302, // 设备状态为privated。拒绝返回设备状态


           /**
             * 云端Write数据点功能 response code
             */
           SET_DATAPOINT_CLOUD_SUCCESS = 200800,
           SET_DATAPOINT_CLOUD_FAIL = 200801,
           SET_DATAPOINT_CLOUD_FAIL_UNAUTHORISED = 200802,

           /**
            * 云端read数据点功能
            */
           GET_DATAPOINT_CLOUD_SUCCESS = 201000,
           GET_DATAPOINT_CLOUD_FAIL = 201001,
           /**
            * 云端订阅设备功能
            */
           SUBSCRIBE_DEVICE_SUCCESS = 201601,
           SUBSCRIBE_DEVICE_FAIL_DEVICE_INFO_INVAILD = 201602,
           SUBSCRIBE_DEVICE_FAIL_TICKET_INVAILD = 201603,
           SUBSCRIBE_DEVICE_FAIL = 201604,
           SUBSCRIBE_DEVICE_FAIL_DEVICE_MODE_LIMITED = 201605,

           /**
            * 获取云端设备ticket码
            */
           GET_TICKET_CLOUD_SUCCESS = 202000,



           /*******************************
            *              通用模块
            ******************************/
           /**
            * 任务模块
            */
           /*Task 请求超时*/
           TASK_TIMEOUT = 300101,
           /*Task 请求取消*/
           TASK_CANCELED = 300102,
           /*Task 依赖请求的前置任务失败*/
           TASK_DEPENDENCE_TIMEOUT = 300103,

           ERROR_UNKNOWN = 400101, // 未知错误
           ERROR_API_UNKNOWN = 400102, // http api调用异常
           ERROR_OTHER_EXCEPTION = 400103,
           ERROR_SOCKET_TIMEOUT = 400104, // http api调用超时
           ERROR_OPERATION_NOT_SUPPORTED = 400105, // 操作不支持

           MQTT_FAIL_CLIENT_PARAMS_NOT_EXIST = 400201, // 付费版本与明文 参数为空
           MQTT_FAIL_CLIENT_NOT_EXIST = 400202, // 付费版本与明文 Client为空
           MQTT_FAIL_CLIENT_DISCONNECTED = 400203, // 连接断开
           MQTT_FAIL_CLIENT_INNER_ERROR = 400204, // 其他Client错误，可往上抛
           MQTT_FAIL_LOCAL_CLIENT_INIT = 400205, // local client初始化失败
           MQTT_FAIL_CLOUD_CLIENT_INIT = 400206, // cloud client初始化失败
           MQTT_FAIL_LOCAL_PUBLISH = 400207, // local 发布失败
           MQTT_FAIL_CLOUD_PUBLISH = 400208, // cloud 发布失败

           PROTOCOL_VERSION_NOT_SUPPORTED = 400301, // 协议版本不受支持

           PROTOCOL_FAIL_ENCRYPT_SESSION = 400302, // 加密session失败
           PROTOCOL_FAIL_DECRYPT_SESSION = 400303, // 解密session失败
           PROTOCOL_FAIL_ENCRYPT_PAIRING = 400304, // 加密paring失败
           PROTOCOL_FAIL_DECRYPT_PAIRING = 400305, // 解密paring失败
           PROTOCOL_FAIL_DECRYPT_PAIRING_HANDSHAKE = 400306, // 解密paringhandshake失败
           PROTOCOL_FAIL_ENCRYPT_PAIRING_HANDSHAKE = 400307, // 加密paringhandshake失败
           PROTOCOL_FAIL_ENCRYPT_PIN_CODE = 400308, // 加密pin失败
           PROTOCOL_FAIL_DECRYPT_PIN_CODE = 400309, // 解密pin失败
           PROTOCOL_FAIL_PAIRING_HANDSHAKE_NOT_EXIT = 400310, // paringhandshake 0x00

           PROTOCOL_FAIL_PAIRING_NOT_EXIST = 400311, // paring 0x00

           PROTOCOL_FAIL_SESSION_NOT_EXIST = 400312, //session 0x00

           PROTOCOL_FAIL_CLOUD_CM_CONNECTED = 400313,

           PROTOCOL_FAIL_CLOUD_CM_DISCONNECTED = 400314,
           PROTOCOL_FAIL_PACKET_DATA = 400315, //打包数据出错
           PROTOCOL_FAIL_PARSE_DATA = 400316, //解析数据出错

           DEVICE_FAIL_LOCAL_NOT_CONNECTED = 400401, // 本地连接断开
           DEVICE_FAIL_CLOUD_NOT_CONNECTED = 400402, // 云端连接断开
           DEVICE_FAIL_LOCAL_CLOSE_SESSION = 400403, // Session被关闭
           DEVICE_FAIL_CLOUD_CLOSE_SESSION = 400404, // Session被关闭
           DEVICE_FAIL_DEVICE_NOT_EXIST = 400405, // Device 为空
           DEVICE_FAIL_DEVICE_ID_IS_ZERO = 400406, // Device ID 为0

           USER_CLOUD_CM_DISCONNECTED = 400501,
           USER_LOCAL_DISCONNECTED = 400502,

           // 参数错误
           PARAMS_INVALID = 400601, // 参数不正确
           PARAMS_NOT_EXIST = 400602, // 有参数为空
           PARAMS_INVITE_CODE_NOT_EXIST = 400603, // 邀请码为空

           // 长连接错误
           CONFIG_WITHOUT_CROP_ID = 400701, // 配置时没有制定商户的id

           //工厂代码
           FACTORY_START_LOCAL_SUCCESS = 500100,

           FACTORY_START_LOCAL_FAIL_DEVICE_OFFLINE = 500201, // 设备不是局域网状态
           FACTORY_START_LOCAL_FAIL_DEVICE_DISABLED = 500202, // 设备不支持测试模式

           FACOTRY_FINISH_LOCAL_SUCCESS = 500400,
           FACOTRY_FINISH_LOCAL_FAIL = 500401,

           FACTORY_RSSI_LOCAL_SUCCESS = 500600,
           FACTORY_RSSI_LOCAL_FAIL = 500601,

           FACTORY_CUSTOM_LOCAL_SUCCESS = 500800;

        /// <summary>
        /// Seven-digit API codes. Apart from 1001001, the first three digits match the 400, 403,
        /// 404 and 503 headings. For example, 4031021, an expired access token, belongs to 403. The
        /// headings are not a reliable guide to the values, though. ERROR_API_SHARE_NOT_PENDING and
        /// ERROR_API_SHARE_NOT_PENDING2 sit under the 4040000 heading but are 4001216 and 4001218.
        /// The third-party binding codes 4001125 to 4001128 also sit among the 404 entries. Group
        /// codes by value / 10000 (e.g. 4031021 / 10000 = 403), never by position in this list.
        /// Values are also out of order within groups: 4001094 and 4001096 appear between 4001005
        /// and 4001006, and 4001061 follows 4001007. Numbers such as 4001040 and 4001044 are not
        /// used. Two const names with the same value compile without complaint, so check the whole
        /// list before giving a new code a number.
        /// </summary>
        public const int
            //1000000 系统错误
            // 1001000 参数错误
            ERROR_API_PARAM_NETIO_ERROR = 1001001, // API: 网络异常
                                                   //网络异常
            ERROR_API_PARAM_VALID_ERROR = 4001001, // API: 参数验证错误
            ERROR_API_PARAM_MUST_NOT_NULL = 4001002, // API: 必填参数为空
            ERROR_API_PHONE_VERIFYCODE_NOT_EXISTS = 4001003, // API: 验证码未发送
            ERROR_API_PHONE_VERIFYCODE_ERROR = 4001004, // API: 验证码不正确
            ERROR_API_REGISTER_PHONE_EXISTS = 4001005, // API: 手机号已注册
            ERROR_API_REGISTER_THIRDPARTY_PHONE_EXISTS = 4001094, // API: 已经绑定过的第三方账号再绑定手机号时需要替换，手机号已经被其它账号绑定
            ERROR_API_REGISTER_THIRDPARTY_EMAIL_EXISTS = 4001096, // 已经绑定过的第三方账号再绑定邮箱时需要替换，邮箱号已经被其它账号绑定
            ERROR_API_REGISTER_EMAIL_EXISTS = 4001006, // API: 邮箱号已注册
            ERROR_API_ACCOUNT_PASSWORD_ERROR = 4001007, // API: 账户密码错误
            ERROR_API_ACCOUNT_PASSWORD_RETRY_LIMIT = 4001061, // API: 密码重试次数过多

            ERROR_API_ACCOUNT_VAILD_ERROR = 4001008, // API: 账户验证错误
            ERROR_API_MEMBER_STATUS_ERROR = 4001009, // API: 账户状态错误
            ERROR_API_REFRESH_TOKEN_ERROR = 4001010, // API: Refresh Token错误
            ERROR_API_MEMBER_ROLE_TYPE_UNKOWN = 4001011,
            ERROR_API_MEMBER_INVITE_NOT_ADMIN = 4001012, // API: 邀请者不是管理员
            ERROR_API_CAN_NOT_MODIFY_OTHER_MEMBER_INFO = 4001013, // API: 不能修改别人的账户信息
            ERROR_API_CAN_NOT_DELETE_YOURSELF = 4001014, // API: 不能删除自己

            ERROR_API_PRODUCT_LINK_TYPE_UNKOWN = 4001015,
            ERROR_API_CAN_NOT_DELETE_RELEASE_PRODUCT = 4001016, // API: 不能删除已发布产品

            ERROR_API_FIRMWARE_VERSION_EXISTS = 4001017, // API: 版本号已被模块使用

            ERROR_API_DATAPOINT_TYPE_UNKOWN = 4001018, // API: 数据点类型未知
            ERROR_API_DATAPOINT_INDEX_EXISTS = 4001019, // API: 数据点索引已存在

            ERROR_API_CANT_NOT_DELETE_RELEASED_DATAPOINT = 4001020, //API: 数据点已发布，不能删除

            ERROR_API_DEVICE_MAC_ADDRESS_EXISTS = 4001021, // API: MAC地址已被使用
            ERROR_API_CAN_NOT_DELETE_ACTIVATED_DEVICE = 4001022, // API: 不能删除已激活设备

            // 属性
            ERROR_API_PROPERTY_KEY_PROTECT = 4001023, // API: 属性Key为系统保留
            ERROR_API_PROPERTY_LIMIT = 4001024, // API: 属性个数已达限制
            ERROR_API_PROPERTY_ADD_EXISTS = 4001025, // API: 属性Key已存在
            ERROR_API_PROPERTY_UPDATE_NOT_EXISTS = 4001026, // API: 属性Key不存在
            ERROR_API_PROPERTY_KEY_ERROR = 4001027, // API: 属性Key不正确

            ERROR_API_EMAIL_VERIFYCODE_NOT_EXISTS = 4001028, // API: 邮箱验证码未发送
            ERROR_API_EMAIL_VERIFYCODE_ERROR = 4001029, // API: 邮箱验证码不正确

            ERROR_API_USER_STATUS_ERROR = 4001030, // API: 用户状态错误
            ERROR_API_USER_PHONE_NOT_VAILD = 4001031, // API: 用户手机号未验证
            ERROR_API_USER_EMAIL_NOT_VAILD = 4001032, // API: 用户邮箱未验证

            //用户相关
            ERROR_API_USER_HAS_SUBSCRIBE_DEVICE = 4001033, // API: 用户已经订阅了该设备
            ERROR_API_USER_HAVE_NO_SUBSCRIBE_DEVICE = 4001034, // API: 用户没有订阅该设备

            //升级任务
            ERROR_API_UPGRADE_TASK_NAME_EXISTS = 4001035, // API: 升级任务名称重复
            ERROR_API_UPGRADE_TASK_STATUS_UNKOWN = 4001036, // API: 升级任务状态未知

            ERROR_API_UPGRADE_TASK_HAVE_STARTING_VERSION = 4001037, // API: 升级任务中不能包含已发布（起始）版本

            ERROR_API_DEVICE_ACTIVE_FAIL = 4001038, // API: 设备激活报错（设备激活码错误或者MCU请求认证超过3次）

            ERROR_API_DEVICE_AUTH_FAIL = 4001039, // API: 设备授权报错（授权码错误或者授权码过期）

            ERROR_API_SUBSCRIBE_AUTHORIZE_CODE_ERROR = 4001041, // API: 设备订阅时授权码错误

            //设备授权
            ERROR_API_EMPOWER_NAME_EXISTS = 4001042, // API: 设备授权名称重复

            //预警
            ERROR_API_ALARM_RULE_NAME_EXISTS = 4001043, // API: 预警名称重复

            //数据表
            ERROR_API_DATA_TABLE_NAME_EXISTS = 4001045, // API: 数据表名称重复

            ERROR_API_PRODUCT_FIRMWARE_FILE_SIZE_LIMIT = 4001046, // API: 超过升级任务固件个数

            ERROR_API_APP_APN_LICENSE_FILE_SIZE_LIMIT = 4001047, // API: 超过手机应用APN 证书个数
            ERROR_API_APP_APN_IS_NOT_ENABLE = 4001048, // API: 手机应用APN 证书已禁用
            ERROR_API_PRODUCT_CAN_NOT_REGISTER_DEVICE = 4001049, // API: 该产品研发阶段不允许添加设备

            ERROR_API_NOT_DEVICE_ADMIN = 4001076, // API: 不是设备管理员，无权删除
                                                  /**
             * 4030000 鉴权认证错误
             */
            ERROR_API_INVALID_ACCESS = 4031001, // API: 无效的合作伙伴
            ERROR_API_NEED_ACCESS_TOKEN = 4031002, // API: 无Access Token
            ERROR_API_ACCESS_TOKEN_INVALID = 4031003, // API: Access Token 非法
            ERROR_API_ACCESS_TOKEN_EXPIRED = 4031021, // API: Access Token 过期，client需要refresh Access Token 或者通过Refresh Token重新登录
            ERROR_API_ACCESS_TOKEN_REFRESH = 4031022, // API: Access Token 已经refresh
            ERROR_API_NEED_CORP_API = 4031004, // API: 未授权为合作伙伴接口
            ERROR_API_NEED_CORP_ADMIN_MEMBER = 4031005, // API: 未授权为合作伙伴管理员
            ERROR_API_NEED_DATA_PERMISSION = 4031006, // API: 无访问数据权限
            ERROR_API_INVALID_ACCESS_PRIVATE_DATA = 4031007, // API: 不能访问其他合作伙伴私有数据

            ERROR_API_SHARE_CANCELED = 4031008, // API: 分享已经取消
            ERROR_API_SHARE_ACCEPTED = 4031009, // API: 分享已经被接收
            ERROR_API_SHARE_INVALID = 4031012, // API: 分享已经失效

            /**
             * 4040000 找不到数据
             */
            ERROR_API_URL_NOT_FOUND = 4041001, // API: URL不存在
            ERROR_API_SHARE_NOT_PENDING = 4001216, // API: 分享已经处理，非pending状态
            ERROR_API_SHARE_NOT_PENDING2 = 4001218, // API: 分享已经处理，非pending状态
            ERROR_API_MEMBER_ACCOUNT_NO_EXISTS = 4041002, // API: 用户账号不存在
            ERROR_API_MEMBER_NOT_EXISTS = 4041003, // API: 用户不存在
            ERROR_API_MEMBER_INVITE_EMAIL_NOT_EXISTS = 4041004, // API: 邀请邮件不存在
            ERROR_API_PRODUCT_NOT_EXISTS = 4041005, // API: 产品不存在
            ERROR_API_FIRMWARE_NOT_EXISTS = 4041006, // API: 版本不存在
            ERROR_API_DATAPOINT_NOT_EXISTS = 4041007, // API: 数据点不存在
            ERROR_API_DEVICE_NOT_EXISTS = 4041008, // API: 设备不存在
            ERROR_API_DEVICE_PROPERTY_NOT_EXISTS = 4041009, // API: 设备属性不存在
            ERROR_API_CORP_NOT_EXISTS = 4041010, // API: 企业不存在
            ERROR_API_USER_NOT_EXISTS = 4041011, // API: 用户不存在
            ERROR_API_USER_PROPERTY_NOT_EXISTS = 4041012, // API: 用户属性不存在

            ERROR_API_UPGRADE_TASK_NOT_EXISTS = 4041013, // API: 升级任务不存在
            ERROR_API_EMPOWER_NOT_EXISTS = 4041014, // API: 设备授权不存在

            ERROR_API_ALARM_RULE_NOT_EXISTS = 4041015, // API: 预警不存在

            ERROR_API_DATA_TABLE_NOT_EXISTS = 4041016, // API: 数据表不存在

            ERROR_API_DATA_NOT_EXISTS = 4041017, // API: 数据不存在

            ERROR_API_SHARE_NOT_EXISTS = 4041018, // API: 分享不存在

            ERROR_API_CORP_EMAIL_NOT_EXISTS = 4041019, // API: 企业邮箱不存在
            ERROR_API_APP_NOT_EXISTS = 4041020, // API: 应用不存在

            // 第三方平台绑定相关错误码
            ERROR_API_THIRD_PARTY_OPEN_ID_EXIST_OTHER = 4001125, // API: 该第三方账号已经绑定了其他平台的本系统账号
            ERROR_API_THIRD_PARTY_OPEN_ID_EXIST_QQ = 4001126, // API: 该第三方账号已经绑定了 QQ 账号
            ERROR_API_THIRD_PARTY_OPEN_ID_EXIST_WX = 4001127, // API: 该第三方账号已经绑定了微信账号
            ERROR_API_THIRD_PARTY_OPEN_ID_EXIST_WB = 4001128, // API: 该第三方账号已经绑定了微博账号

            /**
             * 5030000 服务内部异常
             */
            ERROR_API_SERVICE_EXCEPTION = 5031001; // API: 服务异常
    }
}

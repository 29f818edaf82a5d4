/*
 * Holds the program's shared settings and its startup path. MyUserSettings keeps settings, reply
 * templates and lists as static fields that any code in the assembly can read or change; their
 * defaults are set when the class is first touched. The two template lists are looked up by id,
 * and list order does not follow id order: id 25 sits between 16 and 17, and order id 13 sits
 * after 4. Main sets the working directory, routes unhandled exceptions to two handlers, runs the
 * update step, makes the config folder and shows the login dialog. Only an OK result from that
 * dialog creates the database tables and runs the main form. WatermarkTextBox shows hint text
 * through a Win32 message, and Lord_commission and EndRecord only hold values.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using LordJson;
using Group;
using System.Windows.Forms;
using System.Text.RegularExpressions;
using System.Net.Mail;

namespace SYDARIX
{
    //领导分佣model模型
    public class Lord_commission
    {
        /// <summary>
        /// The constructor is empty, so all three string fields stay null until a caller assigns
        /// them.
        /// </summary>
        public Lord_commission()
        { }
        /// <summary>
        /// The amounts are held as text, not numbers, so any arithmetic on them needs parsing
        /// first.
        /// </summary>
        public string yesterdaySeparate;
        public string lastMonthSeparate;
        public string thisMonthSeparate;
    }

    //月结帐账单
    public class EndRecord
    {
        /// <summary>
        /// The constructor is empty, so riqi starts as null and count and comm start at zero.
        /// </summary>
        public EndRecord()
        { }
        public string riqi;
        public int count;
        /// <summary>
        /// comm is a double, unlike the decimal money settings below, so sums can show binary
        /// rounding; for example, 0.1 + 0.2 gives 0.30000000000000004.
        /// </summary>
        public double comm;
    }

    // 定义软件全局变量
    internal class MyUserSettings
    {
        /// <summary>
        /// Every member is static, so an instance made here carries no state of its own; each value
        /// exists once per process.
        /// </summary>
        public MyUserSettings() { }

        //软件初始化信息
        public static string User_SoftName = ""; //软件名称
        public static string User_RenewUrl = ""; //续费地址
        public static string User_Account = ""; //系统账户
        public static int User_Permission = 0; //账户权限
        public static string User_Token = ""; //唯一token
        public static string User_ExpiredTime = ""; //账号到期
        public static bool User_WxHid = false; //微信是否隐藏
        public static string User_AppKey = "YOUR_APP_KEY"; //AppKey
        public static string User_AppSecret = "YOUR_APP_SECRET"; //AppSecret

        //领导通道配置
        public static List<LordJson.Result2> User_lords = new List<LordJson.Result2>(); //通道list

        //用户组信息
        public static List<Group.Result2> User_Groups = new List<Group.Result2>(); //用户组list

        //白名单设置
        public static List<MyTableWhite> User_WhiteList = new List<MyTableWhite>(); //白名单list

        //黑名单设置
        public static List<MyTableBlack> User_BlackList = new List<MyTableBlack>(); //黑名单list

        //淘宝基础设置
        public static decimal User_IndComm1 = 2.0M; //金额区间1_佣金
        /// <summary>
        /// The five bounds rise from 2 to 99999. Being decimal, they compare exactly, so 2.0M
        /// equals 2 with no rounding.
        /// </summary>
        public static decimal User_IndComm2 = 5.0M; //金额区间2_佣金
        public static decimal User_IndComm3 = 10.0M; //金额区间3_佣金
        public static decimal User_IndComm4 = 50.0M; //金额区间4_佣金
        public static decimal User_IndComm5 = 99999.0M; //金额区间5_佣金

        /// <summary>
        /// The five rates fall from 80 to 50 while the bounds above rise, and they are written as
        /// 80.0M rather than 0.8M.
        /// </summary>
        public static decimal User_IndRate1 = 80.0M; //佣金分佣1_返还比例
        public static decimal User_IndRate2 = 70.0M; //佣金分佣2_返还比例
        public static decimal User_IndRate3 = 60.0M; //佣金分佣3_返还比例
        public static decimal User_IndRate4 = 55.0M; //佣金分佣4_返还比例
        public static decimal User_IndRate5 = 50.0M; //佣金分佣5_返还比例

        /// <summary>
        /// These rates use the same whole-number scale as the rates above, 10 and 5. Template id 18
        /// prints its first-level figure followed by a % sign.
        /// </summary>
        public static decimal User_FirstRate = 10.0M; //普通代理_一级比例
        public static decimal User_SecondRate = 5.0M; //普通代理_二级比例

        //积分说明
        public static decimal User_FrozenComm = 50.0M; //佣金自动冻结额度
        public static int User_FrozenDays = 7; //订单结算时间
        public static int User_IntegralRate = 1; //积分汇率（元对积分）
        public static int User_IntegralUnitMagnitude = 1; //积分单位扩大倍数
        /// <summary>
        /// The templates below refer to the points unit through the [积分名称] token instead of fixed
        /// text.
        /// </summary>
        public static string User_IntegralName = "积分"; //积分名称

        //提现基础设置
        public static decimal User_BindAlipaySendMin = 0.01M; //绑定支付宝赠送最小积分
        /// <summary>
        /// Min and max are decimal, so 0.01 is held exactly, where a double would not be.
        /// </summary>
        public static decimal User_BindAlipaySendMax = 1.0M; //绑定支付宝赠送最大积分
        public static bool User_WithdrawIsInteger = true; //提现只能是整数
        public static decimal User_WithdrawMin = 10.0M; //提现最低积分
        /// <summary>
        /// These two switches are independent fields, and nothing in this class stops both from
        /// being true at once.
        /// </summary>
        public static bool User_WithdrawAnyTime = true; //随时提现开关
        public static bool User_WithdrawMonthly21 = false; //每月21号提现开关

        //签到抢红包基础设置
        public static decimal User_FristSignSendMax = 1m; //首次签到赠送积分
        /// <summary>
        /// There are three sign-in tiers, each with a bound, a chance and a top bonus. The bounds
        /// are 3, 10 and 99999, the chances fall as 80, 60 and 40, and the top bonuses rise as 3, 5
        /// and 10.
        /// </summary>
        public static int User_SignArea1 = 3; //签到及格线区域1_积分
        public static int User_SignArea1Rate = 80; //签到及格线区域1_概率
        public static decimal User_SignArea1SendMax = 3m; //签到及格线区域1_赠送最大积分
        public static int User_SignArea2 = 10; //签到及格线区域2_积分
        public static int User_SignArea2Rate = 60; //签到及格线区域2_概率
        public static decimal User_SignArea2SendMax = 5m; //签到及格线区域2_赠送最大积分
        public static int User_SignArea3 = 99999; //签到及格线区域3_积分
        public static int User_SignArea3Rate = 40; //签到及格线区域3_概率
        public static decimal User_SignArea3SendMax = 10m; //签到及格线区域3_赠送最大积分

        public static bool User_SignAndShoping = false; //签到导购互斥开关
        public static int User_SignTimeInterval = 24; //签到时间间隔

        //视频解析基础设置
        public static decimal User_VideoIntegral = 1.0M; //视频解析一次扣除积分数
        public static string User_VideoCustomInterface = ""; //自定义视频解析接口

        /// <summary>
        /// Both video texts break lines with \r\n and carry bracketed tokens. The first is the
        /// failure text; the second is the success text and adds an [地址] token.
        /// </summary>
        public static string User_VideoAnalysisPrompt1 = "@[昵称]\r\n☆☆查看失败☆☆\r\n每次需要扣除[所需积分][积分名称]，您剩余[剩余积分][积分名称]。\r\n☆☆☆☆☆☆☆☆☆";

        public static string User_VideoAnalysisPrompt2 = "@[昵称]\r\n★★查看成功★★\r\n地址：[地址]\r\n本次扣除您[所需积分][积分名称]，剩余[剩余积分][积分名称]。\r\n★★★★★★★★★";

        //精简设置
        public static bool User_OpenSendUrl = false; //开启群禁止分享

        //导购回复设置
        public static string User_HaveCouponReply = "商品价格: [商品价格]元 优惠券: [优惠券优惠金额]元\r\n券后价格:  [券后价格]元 返利金额: [返利金额][积分名称]"; //查询导有优惠券时回复
        /// <summary>
        /// This default is identical to the coupon reply above, so the two replies read the same
        /// until one of them is edited.
        /// </summary>
        public static string User_NoCouponReply = "商品价格: [商品价格]元 优惠券: [优惠券优惠金额]元\r\n券后价格:  [券后价格]元 返利金额: [返利金额][积分名称]"; //查询导没有优惠券时回复

        public static bool User_TklChannel1 = true; //搜索淘宝详情页 开关
        public static bool User_TklChannel2 = false; //搜索淘宝密令页 开关
        public static bool User_RandomTklCode = false; //是否随机选择淘口令开关
       
        public static string User_ShortUrlPlatform = "t.cn"; //短链接平台
        public static bool User_AutoChangePlat = false; //是否自动切换淘宝平台 开关

        //全局基础设置
        public static bool User_OpenWhite = false; //开启白名单
        public static bool User_OpenBlack = false; //开启屏蔽语句

        //管理员设置
        public static bool User_LoseToMail = true; //失败重试是否发邮件给管理员
        public static string User_AdminMail = ""; //管理员的邮箱地址
        public static bool User_WithdrawToAdmin = true; //提现是否自动发给管理员
        public static string User_AdminWxid = ""; //管理员给登记的微信

        //关键词指令设置
        public static string User_Cmd_Withdraw = "提现"; //提现指令
        /// <summary>
        /// Alternatives are separated by '|', so this default gives five triggers, one of them the
        /// single letter s. A trigger that itself contains '|' cannot be written here.
        /// </summary>
        public static string User_Cmd_Daogou = "查|买|搜|找|s"; //导购指令 多个用 | 分隔
        public static string User_Cmd_Yaoqing = "邀请查询|下级明细"; //邀请指令 多个用 | 分隔
        public static string User_Cmd_Dingdan = "订单查询|我的订单"; //订单指令 多个用 | 分隔
        public static string User_Cmd_Geren = "个人信息|余额"; //个人指令 多个用 | 分隔
        public static string User_Cmd_Bangzhu = "帮助|怎么用"; //帮助指令 多个用 | 分隔
        public static string User_Cmd_Qiandao = "抢红包|签到"; //签到指令 多个用 | 分隔
        public static string User_Cmd_Dengji = "登记"; //登记指令
        public static bool User_Dengji_Alipay = true; //登记是否开启支付宝方式
        public static bool User_Dengji_Wx = false; //登记是否开启微信方式
        public static bool User_Dengji_IsMust = true; //登记是否登记支付宝微信二选一开关

        //默认提示语句
        public static List<Tishiyu> User_CMDTishiyu = new List<Tishiyu>()
        {
            new Tishiyu {id=1,name="帮助 提示语",variable="",prompt="☆☆您好，我是机器人助手☆☆"+"\r\n★省钱步骤："+"\r\n★第一步：分享要购买的宝贝给机器人！"+"\r\n★第二步：通过返利地址，去下单！"+"\r\n★第三步：复制订单编号给机器人！"+"\r\n★最后步：确认收获后,就可得到返利！"},

            new Tishiyu {id=2,name="导购=>成功 提示语",variable="[商品标题] [商品价格]"+"\r\n"+"[优惠券优惠金额] [券后价格]"+"\r\n"+"[淘口令] [积分名称] [返利金额]"+"\r\n"+"[昵称] [下单短链]",prompt="☆☆优惠查询结果☆☆"+"\r\n"+"【[商品标题]】"+"\r\n★原价格：[商品价格]元"+"\r\n★ 内部券：[优惠券优惠金额]元"+"\r\n★ 领券后：[券后价格]元"+"\r\n★ 预计返：[返利金额] [积分名称]"+"\r\n"+"--------------"+"\r\n"+"复制这条信息，打开👉手机淘宝👈即可领券下单"+"\r\n"+"[淘口令]"+"\r\n"+"☆☆☆☆☆☆☆☆☆☆☆☆"},

            new Tishiyu {id=3,name="导购=>失败 提示语",variable="[商品标题] [商品价格]"+"\r\n"+"[淘口令] [积分名称] [返利金额]"+"\r\n"+"[昵称] [下单短链]",prompt="☆☆优惠查询结果☆☆"+"\r\n"+"【[商品标题]】"+"\r\n★商品价格：[商品价格]元"+"\r\n"+"--------------"+"\r\n"+"★预计返：[返利金额] [积分名称]"+"\r\n"+"--------------"+"\r\n"+"复制这条信息，打开👉手机淘宝👈即可领券下单"+"\r\n"+"[淘口令]"+"\r\n"+"☆☆☆☆☆☆☆☆☆☆☆☆"},

            new Tishiyu {id=4,name="邀请查询=>群 提示语",variable="[昵称] [邀请人数] [退群人数]"+"\r\n"+"[在群人数] [下级总数] [总共提成]",prompt="@[昵称]"+"\r\n"+"总共邀请：[邀请人数]"+"\r\n"+"退群人数：[退群人数]"+"\r\n"+"在群人数：[在群人数]"+"\r\n"+"下级总数：[下级总数]"+"\r\n"+"下级提成：[总共提成]"},

            new Tishiyu {id=5,name="邀请查询=>私聊 提示语",variable="[昵称] [下级总数] [总共提成]"+"\r\n"+"[一级总数] [一级提成] [二级总数] [二级提成]"+"\r\n"+"[今日下级提成] [本月下级提成]",prompt="@[昵称]"+"\r\n"+"总共邀请：[下级总数]"+"\r\n"+"下级提成：[总共提成]"+"\r\n"+"一级代理：[一级总数]"+"\r\n"+"一级提成：[一级提成]"+"\r\n"+"二级代理：[二级总数]"+"\r\n"+"二级提成：[二级提成]"+"\r\n"+"今日下级提成：[今日下级提成]"+"\r\n"+"本月下级提成：[本月下级提成]"},
            
            new Tishiyu {id=6,name="个人信息 提示语",variable="[昵称] [订单总数] [未结算总数] [未结算佣金]"+"\r\n"+"[积分名称] [冻结单子] [冻结金额] [当前余额]"+"\r\n"+"[正在提现] [总共提现] [用户组名] [总佣金]"+"\r\n"+"[下级总数] [总共提成] [收款账号] [订单记录]",prompt="@[昵称]"+"\r\n"+"订单总数：[订单总数]笔"+"\r\n"+"未确认单：[未结算总数]笔"+"\r\n"+"未确认单：[未结算佣金][积分名称]"+"\r\n"+"冻结单子：[冻结单子]笔"+"\r\n"+"冻结单子：[冻结金额][积分名称]"+"\r\n"+"可以兑换：[当前余额][积分名称]"+"\r\n"+"正在兑换：[正在提现][积分名称]"+"\r\n"+"总共兑换：[总共提现][积分名称]"+"\r\n"+"会员等级：[用户组名]"+"\r\n"+"总共省下：[总佣金]（元）"+"\r\n"+"下级总数：[下级总数]"+"\r\n"+"下级提成：[总共提成]"+"\r\n"+"收款账号：[收款账号]"+"\r\n"+"订单明细：[订单记录]"},

            new Tishiyu {id=7,name="提现指令=>成功 提示语",variable="[提现金额] [积分名称] [提现提交时间]",prompt="☆☆提现成功☆☆"+"\r\n"+"已申请兑换“[提现金额]”[积分名称]！"+"\r\n"+"客服在24小时内为您处理！"+"\r\n"+"☆☆☆☆☆☆☆☆☆☆☆☆"},
            
            new Tishiyu {id=8,name="提现指令=>失败 提示语",variable="[当前余额] [积分名称]"+"\r\n"+"[提现限制金额]",prompt="☆☆提现失败☆☆"+"\r\n"+"对不起，申请兑换失败！"+"\r\n"+"您剩余“[当前余额]”[积分名称],超过[提现限制金额][积分名称]才能申请！"+"\r\n"+"☆☆☆☆☆☆☆☆☆☆☆☆"},
            
            new Tishiyu {id=9,name="提现指令=>未绑定身份 提示语",variable="[登记指令] [收款类型]",prompt="☆☆申请提现失败☆☆"+"\r\n"+"申请失败,还不知道您账号！"+"\r\n"+"请发送："+"\r\n"+"[登记指令] 姓名 [收款类型]"+"\r\n"+"例如：登记 张三 13800000000"+"\r\n"+"☆☆☆☆☆☆☆☆☆☆☆☆"},
            
            new Tishiyu {id=10,name="提现结果=>成功自动提示 提示语",variable="[昵称] [提现金额] [处理时间]"+"\r\n"+"[个人信息指令]",prompt="☆☆提现处理成功☆☆"+"\r\n"+"@[昵称]"+"\r\n"+"您的提现已处理"+"\r\n"+"提现金额:[提现金额]元"+"\r\n"+
"时间:[处理时间]"+"\r\n"+"发送 [个人信息指令] 查看账户详细"+"\r\n"+"☆☆☆☆☆☆☆☆☆☆☆☆"},
            
            new Tishiyu {id=11,name="提现结果=>失败自动提示 提示语",variable="[昵称] [失败原因]",prompt="☆☆提现处理失败☆☆"+"\r\n"+"@[昵称]"+"\r\n"+"提现失败"+"\r\n"+"[失败原因]"+"\r\n"+"☆☆☆☆☆☆☆☆☆☆☆☆"},
            
            new Tishiyu {id=12,name="订单查询 提示语",variable="[昵称] [今日订单] [昨日订单]"+"\r\n"+"[本月订单] [上月订单] [订单记录]",prompt="☆☆☆订单查询结果☆☆☆"+"\r\n"+"@[昵称]"+"\r\n"+"今日订单：[今日订单]笔"+"\r\n"+"昨日订单：[昨日订单]笔"+"\r\n"+"本月订单：[本月订单]笔"+"\r\n"+"上月订单：[上月订单]笔"+"\r\n"+"订单明细：[订单记录]"+"\r\n"+"☆☆☆☆☆☆☆☆☆"},
            
            new Tishiyu {id=13,name="抢红包=>成功 提示语",variable="[昵称] [红包金额] [累计抢到] [累计次数]"+"\r\n"+"[积分名称]",prompt="@[昵称]"+"\r\n"+"恭喜您,成功抢到一个红包！"+"\r\n"+"红包金额：[红包金额][积分名称]"+"\r\n"+"累计抢到：[累计抢到][积分名称]"+"\r\n"+"累计次数：[累计次数]次"},
            
            new Tishiyu {id=14,name="抢红包=>失败 提示语",variable="[昵称] [失败原因] [上次签到时间]",prompt="@[昵称]"+"\r\n"+"[失败原因]"},
            
            new Tishiyu {id=15,name="登记收款=>成功 提示语",variable="[昵称] [赠送金额] [积分名称]"+"\r\n"+"[当前余额]",prompt="☆☆登记收款账号成功☆☆"+"\r\n"+"@[昵称]"+"\r\n"+"登记成功、系统赠送[赠送金额][积分名称],剩余[当前余额][积分名称]！"+"\r\n"+"☆☆☆☆☆☆☆☆☆☆☆☆"},
            
            new Tishiyu {id=16,name="登记收款=>失败 已登记 提示语",variable="[昵称] [收款类型]",prompt="☆☆登记收款账号重复☆☆"+"\r\n"+"@[昵称]"+"\r\n"+"您已绑定了[收款类型]，如需修改请联系管理员"+"\r\n"+"☆☆☆☆☆☆☆☆☆☆☆☆"},

            new Tishiyu {id=25,name="登记收款=>失败 被占用 提示语",variable="[昵称] [收款类型]",prompt="☆☆登记收款账号失败☆☆"+"\r\n"+"@[昵称]"+"\r\n"+"该[收款类型]已经被他人绑定了"+"\r\n"+"☆☆☆☆☆☆☆☆☆☆☆☆"},
            
            new Tishiyu {id=17,name="绑定下线被占用 提示语",variable="[昵称]",prompt="☆☆绑定下线失败☆☆"+"\r\n"+"微信名字：[昵称]"+"\r\n"+"该好友已经绑定了上线，无法继续绑定"+"\r\n"+"☆☆☆☆☆☆☆☆☆☆☆☆"},

            new Tishiyu {id=18,name="绑定下线成功 提示语",variable="[昵称] [一级提成]",prompt="☆☆绑定下线成功☆☆"+"\r\n"+"绑定下线成员：[昵称]"+"\r\n"+"以后该下线购物你将享受[一级提成]%提成，同时下线推广的新成员购物你也享受多级提成"+"\r\n"+"☆☆☆☆☆☆☆☆☆☆☆☆"},
            
            new Tishiyu {id=19,name="淘宝账号未登陆 提示语",variable="[昵称]",prompt="@[昵称],系统未登陆,请联系管理员"},
            
            new Tishiyu {id=20,name="商品没有参加淘客推广 提示语",variable="[昵称]",prompt="@[昵称],该宝贝没有优惠策略" },

            new Tishiyu {id=21,name="宝贝链接搜索结果 提示语",variable="[昵称]"+"\r\n"+"[商品标题] [商品价格] [优惠券金额]"+"\r\n"+"[返利金额] [积分名称] [下单短链]"+"\r\n"+"[淘口令] [券后价格]",prompt= "☆☆查询成功☆☆"+ "\r\n" +"@[昵称]" + "\r\n" +"【[商品标题]】"+"\r\n"+"★商品价格：[商品价格]"+ "\r\n" +"★优惠券【[优惠券金额]】元" + "\r\n" +"★券后价格：[券后价格]元"+ "\r\n" +"★下单获得：【[返利金额]】[积分名称]。"  + "\r\n"  +"请通过连接[下单短链]"+"\r\n"+ "或复制这条信息，打开👉手机淘宝👈即可领券下单"+"\r\n" + "[淘口令]" + "\r\n" +"☆☆☆☆☆☆☆☆☆☆☆☆" },

            new Tishiyu {id=22,name="正在查询 提示语",variable="[昵称]",prompt="@[昵称],正在查询......"},
            
            new Tishiyu {id=23,name="禁止链接搜索回复 提示语",variable="[昵称]",prompt="☆☆禁止连接搜索☆☆"+"\r\n"+"@[昵称],已关闭连接搜索。"+"\r\n"+"请发送：买 商品标题"+"\r\n"+"机器人会通过标题,为您查找心仪产品"+"\r\n"+"☆☆☆☆☆☆☆☆☆☆☆☆" },

            new Tishiyu {id=24,name="入群欢迎语 提示语",variable="[邀请人] [被邀请人昵称] [在群人数]"+"\r\n"+"[下级总数] [退群人数]",prompt="☆☆入群验证通过☆☆"+"\r\n"+"欢迎“[被邀请人昵称]”加入本群！"+"\r\n"+"☆☆☆☆☆☆☆☆☆☆☆☆"},

            new Tishiyu {id=26,name="添加好友欢迎语 提示语",variable="",prompt="☆☆好友验证通过☆☆"+"\r\n"+"您好，我是省钱小助理。"+"\r\n"+"1、通过手机淘宝分享宝贝给我。"+"\r\n"+"2、我会给您找优惠券及积分通道。"+"\r\n"+"3、付款后发送单号确认付款。"+"\r\n"+"4、收货好评后赠送您积分。"+"\r\n"+"注意：积分可以兑换红包、话费等。"+"\r\n"+"☆☆☆☆☆☆☆☆☆☆☆☆"},

            new Tishiyu {id=27,name="京东链接搜索结果 提示语",variable="[昵称]"+"\r\n"+"[商品标题] [商品价格] [优惠券金额]"+"\r\n"+"[返利金额] [积分名称] [下单短链]"+"\r\n"+"[券后价格]",prompt= "☆☆查询成功☆☆"+ "\r\n" +"@[昵称]" + "\r\n" +"【[商品标题]】"+"\r\n"+"★商品价格：[商品价格]"+ "\r\n" +"★优惠券【[优惠券金额]】元" + "\r\n" +"★券后价格：[券后价格]元"+ "\r\n" +"★下单获得：【[返利金额]】[积分名称]。"  + "\r\n"  +"请通过连接[下单短链]领券下单"+"\r\n"+ "☆☆☆☆☆☆☆☆☆☆☆☆" },

        };

        //订单绑定设置
        public static bool User_OrderStatusChangeNotified = true; //订单状态变化提醒开关

        public static bool User_OnlyPrivateChatBoundOrder = false; //仅私聊绑定订单开关
        public static bool User_IdentificationOrder = true; //自动识别订单开关
        public static bool User_AM4OrderFor60Days = true; //拉取4点后下单开关
        /// <summary>
        /// This value is computed once, when the static fields are initialized, so it does not
        /// slide with the clock. A run started at noon on day 10 keeps noon on day 3 until
        /// something assigns the field again.
        /// </summary>
        public static DateTime User_SynchroFromDay = DateTime.Now.AddDays(-7); //从N天前开始回溯订单

        public static int User_BoundOrderDays = 0; //可绑订单天数（0：缺省什么天都可绑订单）
        public static int User_OrderSynchroTime = 5; //订单更新时间周期（分钟）
        public static int User_BindQueueTimeOut = 20;//绑单队列超时时间（分钟）

        public static bool User_BindCompIsSettle = false; //完结订单绑定提成开关

        //订单绑定提示语
        public static List<Tishiyu> User_OrderTishiyu = new List<Tishiyu>()
        {
            new Tishiyu {id=1,name="绑定订单中 提示语",variable="[昵称]",prompt="@[昵称],绑定中请稍等..."},

            new Tishiyu {id=2,name="订单重复绑定（本人） 提示语",variable="[昵称] [订单号] [订单状态]",prompt="☆☆订单重复绑定☆☆"+"\r\n"+"@[昵称]"+"\r\n"+"[订单号]"+"\r\n"+"已经认领过了，目前订单状态[订单状态]"+"\r\n"+"☆☆☆☆☆☆☆☆☆☆☆☆"},

            new Tishiyu {id=3,name="订单已被他人认领 提示语",variable="[昵称] [订单号]",prompt="☆☆订单已被他人绑定☆☆"+"\r\n"+"@[昵称]"+"\r\n"+"[订单号]"+"\r\n"+"该订单已经被其他用户绑定"+"\r\n"+"☆☆☆☆☆☆☆☆☆☆☆☆"},
            
            new Tishiyu {id=4,name="订单更新中 提示语",variable="[昵称]",prompt="@[昵称]\r\n系统正在更新订单,该订单已经在绑定队列"},
            
            new Tishiyu {id=13,name="绑单加入队列 提示语",variable="[昵称] [超时时间]",prompt="☆☆订单绑定加入队列☆☆"+"\r\n"+"@[昵称]"+"\r\n"+"已为您添加到后台队列,[超时时间]分钟内通知您结果。"+"\r\n"+"☆☆☆☆☆☆☆☆☆☆☆☆"},

            new Tishiyu {id=14,name="绑单队列超时 提示语",variable="[昵称] [订单号] [提交时间]",prompt="☆☆队列绑定超时☆☆"+"\r\n"+"@[昵称]"+"\r\n"+"很抱歉,您的订单未找到。"+"\r\n"+"订单编号：[订单号]"+"\r\n"+"提交时间：[提交时间]"+"\r\n"+"☆☆☆☆☆☆☆☆☆☆☆☆"},
            
            new Tishiyu {id=5,name="订单绑定失败 提示语",variable="[昵称] [订单号]",prompt="☆☆订单绑定失败☆☆"+"\r\n"+"@[昵称]"+"\r\n"+"[订单号]"+"\r\n"+"不存在,请检查是否付款"+"\r\n"+"☆☆☆☆☆☆☆☆☆☆☆☆"},
            
            new Tishiyu {id=6,name="订单绑定成功 提示语",variable="[昵称] [订单号]"+"\r\n"+"[券后价格] [商品数]"+"\r\n"+"[返利金额] [积分名称]",prompt="☆☆订单绑定成功☆☆"+"\r\n"+"@[昵称]"+"\r\n"+"[订单号]"+"\r\n"+"绑定成功，付款：[券后价格]元，商品数：[商品数]"+"\r\n"+"确认好评后奖励“[返利金额]”[积分名称]"+"\r\n"+"☆☆☆☆☆☆☆☆☆☆☆☆"},

            new Tishiyu {id=15,name="自动跟单成功 提示语",variable="[昵称] [订单号]"+"\r\n"+"[券后价格] [商品数]"+"\r\n"+"[返利金额] [积分名称]",prompt="☆☆自动跟单成功☆☆"+"\r\n"+"@[昵称]"+"\r\n"+"[订单号]"+"\r\n"+"绑定成功，付款：[券后价格]元，商品数：[商品数]"+"\r\n"+"确认好评后奖励“[返利金额]”[积分名称]"+"\r\n"+"☆☆☆☆☆☆☆☆☆☆☆☆"},

            new Tishiyu {id=7,name="订单失效提醒 提示语",variable="[昵称] [订单号]",prompt="☆☆订单失效提醒☆☆"+"\r\n"+"@[昵称]"+"\r\n"+"[订单号]"+"\r\n"+"没有交易成功,已删除该订单"+"\r\n"+"☆☆☆☆☆☆☆☆☆☆☆☆"},
            
            new Tishiyu {id=8,name="订单维权提醒 提示语",variable="[昵称] [订单号]",prompt="☆☆订单维权提醒☆☆"+"\r\n"+"@[昵称]"+"\r\n"+"[订单号]"+"\r\n"+"由于您参与维权退款,将无法获得奖励"+"\r\n"+"☆☆☆☆☆☆☆☆☆☆☆☆"},
            
            new Tishiyu {id=9,name="订单冻结提醒 提示语",variable="[昵称] [订单号] [结算时间]"+"\r\n"+"[返利金额] [积分名称]",prompt="☆☆订单冻结提醒☆☆"+"\r\n"+"@[昵称]"+"\r\n"+"[订单号]"+"\r\n"+"已确认收获,系统将“[结算时间]”,奖励您[返利金额][积分名称]"+"\r\n"+"☆☆☆☆☆☆☆☆☆☆☆☆"},
            
            new Tishiyu {id=10,name="订单结算提醒 提示语",variable="[昵称] [订单号]"+"\r\n"+"[返利金额] [积分名称]"+"\r\n"+"[当前余额]",prompt="☆☆订单结算提醒☆☆"+"\r\n"+"@[昵称]"+"\r\n"+"[订单号]"+"\r\n"+"完成购物,奖励您[返利金额][积分名称],您剩余[当前余额][积分名称]"+"\r\n"+"☆☆☆☆☆☆☆☆☆☆☆☆"},
            
            new Tishiyu {id=11,name="下线订单结算提醒 提示语",variable="[昵称]"+"\r\n"+"[下线级别] [下线昵称] [推广佣金]"+"\r\n"+"[总共提成] [当前余额] [积分名称]",prompt="☆☆下级订单结算提醒☆☆"+"\r\n"+"@[昵称]"+"\r\n"+"★下线：[下线级别][下线昵称]"+"\r\n"+"★成功购物，奖励您"+"\r\n"+"★推广佣金：[推广佣金][积分名称]"+"\r\n"+"★总佣金：[总共提成][积分名称]"+"\r\n"+"★当前余额：[当前余额][积分名称]"+"\r\n"+"☆☆☆☆☆☆☆☆☆☆☆☆"},
            
            new Tishiyu {id=12,name="订单绑定超时 提示语",variable="[昵称] [订单号] [绑定时限]",prompt="☆☆订单超时提醒☆☆"+"\r\n"+"@[昵称]"+"\r\n"+"[订单号]"+"\r\n"+"该订单号已超过绑定时限，请下单后[绑定时限]天内及时绑定"+"\r\n"+"☆☆☆☆☆☆☆☆☆☆☆☆"},

            new Tishiyu {id=16,name="完结订单绑定 提示语",variable="[昵称] [订单号]"+"\r\n"+"[券后价格] [商品数]",prompt="☆☆完结订单绑定提醒☆☆"+"\r\n"+"@[昵称]"+"\r\n"+"[订单号]"+"\r\n"+"绑定成功，付款：[券后价格]元，商品数：[商品数]"+"\r\n"+"该订单已经完结，无法获得实际奖励，请于收货前及时绑定"+"\r\n"+"☆☆☆☆☆☆☆☆☆☆☆☆"},
        };

        //口令和智能回复设置
        public static bool User_TLPrivateQAFlg = false; //淘宝创建口令后附加回复开关_私聊
        public static bool User_TLGroupQAFlg = false; //淘宝创建口令后附加回复开关_群聊
        public static string User_TLQAResponse = @"#"; //被触发的淘宝口令附加信息
        public static bool User_PrivateQAFlg = false; //智能回复开关_私聊
        public static bool User_GroupQAFlg = false; //智能回复开关_群聊
        public static string User_QAResponse = @""; //智能回复词条

        //网址回复设置
        public static bool User_OpenWebsiteReply = true; //网址回复开关
        public static string User_WebsiteReply = @""; //网址回复
        public static bool User_OpenReplytails = true; //语句拖尾开关
        public static string User_Replytails = @"☆此为试用版"; //语句拖尾

        //被动触发设置
        public static bool User_PassiveTrigger = false; //被动触发开关
    }

    //WatermarkTextBox: a TextBox with watermark support from Microsoft API  
    public class WatermarkTextBox : TextBox
    {
        /// <summary>
        /// Win32 SendMessage is declared here with the string marshalled as a null-terminated
        /// UTF-16 pointer, which the cue-banner message needs.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("user32.dll", CharSet =
        System.Runtime.InteropServices.CharSet.Auto)]
        static extern IntPtr SendMessage(IntPtr hWnd, uint Msg,
        uint wParam, [System.Runtime.InteropServices.MarshalAs(
        System.Runtime.InteropServices.UnmanagedType.LPWStr)]string lParam);

        /// <summary>
        /// EM_SETCUEBANNER comes out as 0x1501. It is the edit-control message that sets the grey
        /// hint shown while the box is empty.
        /// </summary>
        const uint ECM_FIRST = 0x1500;
        const uint EM_SETCUEBANNER = ECM_FIRST + 1;

        /// <summary>
        /// This container is created in InitializeComponent and released in Dispose; no component
        /// is added to it in this class.
        /// </summary>
        private System.ComponentModel.IContainer components;

        public WatermarkTextBox()
        {
            InitializeComponent();
        }

        string watermarkText;
        public string WatermarkText
        {
            get { return watermarkText; }
            set
            {
                // The text is stored first and then pushed to the native control, so the getter
                // returns the last value set.
                watermarkText = value;
                SetWatermark(watermarkText);
            }
        }

        void SetWatermark(string watermarkText)
        {
            // Reading Handle creates the native window if it does not exist yet, so setting the
            // property before the form shows still reaches the control. With wParam 0, the hint
            // hides once the box has focus; a nonzero value would keep it visible while the box is
            // focused and empty.
            SendMessage(this.Handle, EM_SETCUEBANNER, 0, watermarkText);
        }

        protected override void Dispose(bool disposing)
        {
            // The container is released only on an explicit dispose. A finalizer call (disposing
            // false) skips managed objects.
            if (disposing && components != null)
            {
                components.Dispose();
            }
            // The base TextBox runs in both cases and tears down the native window.
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
        }
    }

    //设置非UI线程异常处理器
    static class Program
    {
        #region 内嵌
        /// <summary>
        /// 应用程序线程错误
        /// </summary>
        static void Application_ThreadException(object sender, System.Threading.ThreadExceptionEventArgs e)
        {
            // This handler fires for exceptions on the UI thread. Because Main selects
            // CatchException mode, the message loop keeps running after it returns.
            string str = "";
            string strDateInfo = "出现应用程序未处理的异常：" + DateTime.Now.ToString() + "\r\n";
            Exception error = e.Exception;
            if (error != null)
            {
                // The log entry holds a timestamp, the type name, the message and the stack trace.
                str = string.Format(strDateInfo + "异常类型：{0}\r\n异常消息：{1}\r\n异常信息：{2}\r\n", error.GetType().Name, error.Message, error.StackTrace);
            }
            else
            {
                // Without an exception object, the entry has no timestamp and only the event args'
                // ToString.
                str = string.Format("应用程序线程错误:{0}", e);
            }

            // The log is written before the message box, so the entry exists even while the box
            // stays open.
            writeLog(str);

            MessageBox.Show("软件发生未知错误,需要重启软件再操作！",
                            "系统错误",
                            MessageBoxButtons.OK, MessageBoxIcon.Hand);
        }

        /// <summary>
        /// 非UI线程异常处理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        static void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            string str = "";
            // ExceptionObject is typed as object and need not be an Exception, so this cast can
            // give null, and then the else branch logs e itself.
            Exception error = e.ExceptionObject as Exception;
            string strDateInfo = "出现应用程序未处理的异常：" + DateTime.Now.ToString() + "\r\n";
            if (error != null)
            {
                str = string.Format(strDateInfo + "Application UnhandledException:{0};\n\r堆栈信息:{1}", error.Message, error.StackTrace);
            }
            else
            {
                str = string.Format("Application UnhandledError:{0}", e);
            }

            // For a non-UI thread the runtime normally ends the process after this handler
            // returns, so the box is the last thing the user sees.
            writeLog(str);

            MessageBox.Show("软件发生未知错误,需要重启软件再操作！",
                            "系统错误",
                            MessageBoxButtons.OK, MessageBoxIcon.Hand);
        }

        /// <summary>
        /// This appends to ErrLog.txt in the current directory and creates the file if it is
        /// missing. Main sets that directory to the startup folder, so the log lands beside the
        /// executable.
        /// </summary>
        static void writeLog(string str)
        {
            using (System.IO.StreamWriter sw = new System.IO.StreamWriter("ErrLog.txt", true))
            {
                sw.WriteLine(str);
                // A dashed line ends each entry so that appended entries stay apart.
                sw.WriteLine("---------------------------------------------------------");
                sw.Close();
            }
        }
        #endregion

        /// <summary>
        /// 应用程序的主入口点。
        /// </summary>
        [STAThread]
        static void Main()
        {
            // These two calls must run before any window is created;
            // SetCompatibleTextRenderingDefault throws if a window already exists.
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            // This makes relative paths such as ErrLog.txt resolve to the program's folder even
            // when it is launched from elsewhere.
            System.IO.Directory.SetCurrentDirectory(Application.StartupPath);

            // This must also come before the first window. It sends UI-thread exceptions to
            // Application_ThreadException instead of ending the program.
            Application.SetUnhandledExceptionMode(System.Windows.Forms.UnhandledExceptionMode.CatchException);//设置应用程序处理异常方式：ThreadException处理
            //处理UI线程异常
            Application.ThreadException += new System.Threading.ThreadExceptionEventHandler(Application_ThreadException);
            //处理非UI线程异常
            AppDomain.CurrentDomain.UnhandledException += new UnhandledExceptionEventHandler(CurrentDomain_UnhandledException);

            // The catch covers startup work on this thread. Once MainForm's message loop runs,
            // exceptions in its handlers go to the ThreadException handler instead.
            try
            {
                //软件更新操作
                if (versionCheck.getResult())
                {
                    // upd runs only when getResult returns true, and it runs before the config
                    // folder or the login dialog exist.
                    versionCheck.upd();
                }

                //创建配置文件存放目录
                string dirPath = Application.StartupPath + "\\config";
                // CreateDirectory also accepts an existing folder, so this check only skips the
                // call on later starts.
                if (!System.IO.Directory.Exists(dirPath))
                {
                    System.IO.Directory.CreateDirectory(dirPath);
                }

                //进入登录界面
                Login login = new Login();
                // Only OK continues. Any other result leaves Main, and the program ends with no
                // tables created and no main form.
                if (login.ShowDialog() == DialogResult.OK)
                {
                    //创建数据表
                    MySQLiteHelper.CreateDB(); //创建历史数据表
                    MyTableCreate.CreateBindRecord(); //创建订单绑定记录表

                    // Run blocks until MainForm closes, and Main returns after that.
                    Application.Run(new MainForm());
                }
            }
            catch (Exception err)
            {
                // Startup errors show only their message text and write nothing to ErrLog.txt,
                // unlike the two handlers above.
                MessageBox.Show(err.Message, "异常", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
            }
        }

        private static bool check45DotVersion()
        {
            return true;
        }
    }
}

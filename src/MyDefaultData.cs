/*
 * Holds the program's default settings as public static fields: name and version strings, two
 * self-update batch scripts, error codes, commission and sign-in bands, chat command words, and
 * two lists of reply templates whose bracketed tokens are plain text here. No field is readonly,
 * so every value is shared, mutable state that any code can overwrite at runtime, and each
 * template list is one shared instance. Static initializers run once, the first time MyDefaultData
 * is touched, so a computed default such as the sync start day is fixed at that moment and not
 * recomputed. MyTableOrder is a plain record for one order row, and Tishiyu is the record each
 * reply template is stored in.
 */
using System;
using System.Collections.Generic;

namespace SYDARIX
{
    /// <summary>
    /// Plain settable properties with no logic or validation. A new instance has null strings, zero
    /// numbers and DateTime.MinValue for ordertime, so callers must fill every field they later
    /// rely on.
    /// </summary>
    class MyTableOrder
    {
        /// <summary>
        /// AliNic and pid are kept as raw strings; nothing here trims, checks or normalises them,
        /// and both are null until set.
        /// </summary>
        public string AliNic { get; set; }
        public string pid { get; set; }
        /// <summary>
        /// Non-nullable, so an unset ordertime reads as DateTime.MinValue rather than null, unlike
        /// earningtime below.
        /// </summary>
        public DateTime ordertime { get; set; }
        public string goods { get; set; }
        /// <summary>
        /// Order ids are strings, so long numeric ids keep every digit and any leading zeros, with
        /// none of the overflow an int or long field could hit.
        /// </summary>
        public string orderid { get; set; }
        /// <summary>
        /// A plain int, so zero is both the unset default and a value that can be stored.
        /// </summary>
        public int goodscount { get; set; }
        /// <summary>
        /// Money and rate fields are decimal, which holds base-ten amounts such as 0.01 exactly, so
        /// sums of pay or comm don't pick up the rounding drift that double would.
        /// </summary>
        public decimal pay { get; set; }
        public decimal commrate { get; set; }
        public decimal comm { get; set; }
        /// <summary>
        /// Status codes are plain ints with no enum behind them, so any value is accepted; a fresh
        /// object starts both at 0, which can't be told apart from a stored 0.
        /// </summary>
        public int payStatus { get; set; }
        public int doStatus { get; set; }
        /// <summary>
        /// Nullable, so a row can hold no earning time at all; readers must check HasValue or
        /// compare with null before using the value.
        /// </summary>
        public DateTime? earningtime { get; set; }
        /// <summary>
        /// A second id string held separately from orderid; nothing in this type ties the two
        /// together or checks that they match.
        /// </summary>
        public string suborderid { get; set; }
        /// <summary>
        /// bindid is a string while the fields after it are decimal; each rate sits next to its
        /// amount in pairs: bindrate/bindcomm, firstrate/firstcomm and secondrate/secondcomm.
        /// </summary>
        public string bindid { get; set; }
        public decimal bindrate { get; set; }
        public decimal bindcomm { get; set; }
        /// <summary>
        /// firstrate and secondrate share their level names with the settings Def_FirstRate (10)
        /// and Def_SecondRate (5) in MyDefaultData.
        /// </summary>
        public decimal firstrate { get; set; }
        public decimal firstcomm { get; set; }
        public decimal secondrate { get; set; }
        public decimal secondcomm { get; set; }
        /// <summary>
        /// A per-order day count, separate from the global Def_FrozenDays of 7, so each object
        /// carries its own value.
        /// </summary>
        public int FrozenDays { get; set; }
        /// <summary>
        /// IsRefund and IsEnd are ints rather than bools, so nothing limits them to 0 and 1.
        /// </summary>
        public int IsRefund { get; set; }
        public int IsEnd { get; set; }
        /// <summary>
        /// Free text; null on a new instance until assigned.
        /// </summary>
        public string Remarks { get; set; }

    }
    /// <summary>
    /// Every member is a public static field without readonly, so the whole program shares one set
    /// of values and any assignment is seen by every later reader.
    /// </summary>
    class MyDefaultData
    {
        #region 基本信息
        /// <summary>
        /// 系统版本
        /// </summary>
        public static string Def_Version = "20171229";

        /// <summary>
        /// 系统名称
        /// </summary>
        public static string Def_SoftName = "Alike";

        /// <summary>
        /// 软件主页
        /// </summary>
        public static string Def_SoftURL = "http://software.example/";

        /// <summary>
        /// 软件更新执行文件
        /// </summary>
        public static string Def_SoftUpdate = "@echo off\r\n" +
            ":loop\r\n" +
            "taskkill /f /im %OldFile%\r\n" +
            "if exist %NewFile% del %OldFile%\r\n" +
            "if exist %OldFile% goto loop\r\n" +
            "copy %NewFile% %OldFile%\r\n" +
            "del %NewFile%\r\n" +
            "start %OldFile%\r\n" +
            "del %0";
        /// <summary>
        /// Like Def_SoftUpdate, this batch text force-kills the running program and then loops on
        /// the old executable, retrying the delete until the file is gone, since deleting can fail
        /// while the process still holds it. It then copies the new file over and deletes the
        /// downloaded copy. This variant runs the same delete-until-gone loop for the config file
        /// before restarting the program, and the final del %0 removes the script itself. The
        /// %OldFile%, %NewFile%, %newConfig% and %oldConfig% tokens are never set by the script, so
        /// they must hold paths by the time it runs.
        /// </summary>
        public static string Def_SoftUpdate_HAP = "@echo off\r\n" +
            ":loop\r\n" +
            "taskkill /f /im %OldFile%\r\n" +
            "if exist %NewFile% del %OldFile%\r\n" +
            "if exist %OldFile% goto loop\r\n" +
            "copy %NewFile% %OldFile%\r\n" +
            "del %NewFile%\r\n" +
            ":delcfg\r\n" +
            "if exist %newConfig% del %oldConfig%\r\n" +
            "if exist %oldConfig% goto delcfg\r\n" +
            "copy %newConfig% %oldConfig%\r\n" +
            "del %newConfig%\r\n" +
            "start %OldFile%\r\n" +
            "del %0";
        /// <summary>
        /// 后台请求地址
        /// </summary>
        public static string Def_BaseURL = @"http://203.0.113.10:18080/";

        /// <summary>
        /// 订单每页记录数
        /// </summary>
        public static int Def_PageLine = 100;
        /// <summary>
        /// 微信助手窗口显示/隐藏
        /// true 隐藏
        /// false 显示
        /// </summary>
        public static bool Def_WxHid = false;




        #endregion

        #region 淘宝联盟提供的APPKEY和APPSECRET
        public static string Def_AppKey = "YOUR_APP_KEY";
        public static string Def_AppSecret = "YOUR_APP_SECRET";
        #endregion

        #region 回复类型
        /// <summary>
        /// The codes below are strings, not ints, running from 1001 to 1020 with one code per
        /// failure kind named in its trailing comment, so each code points to exactly one kind of
        /// failure.
        /// </summary>
        public static string Def_ERRCaption = "异常";
        public static string Def_ERRCD1 = "1001";//检索目标的时候的错误
        public static string Def_ERRCD2 = "1002";//和淘宝联盟通信时候的错误
        public static string Def_ERRCD3 = "1003";//和系统服务器通信的时候的错误
        public static string Def_ERRCD4 = "1004";//数据库有异常
        public static string Def_ERRCD5 = "1005";//找到高佣金商品的时候的错误
        public static string Def_ERRCD6 = "1006";//淘宝联盟账号没有登录
        public static string Def_ERRCD7 = "1007";//商品没有参加淘客推广
        public static string Def_ERRCD8 = "1008";//请输入商品的全名
        public static string Def_ERRCD9 = "1009";//文件上传出现异常
        public static string Def_ERRCD10 = "1010";//微信初始化失败
        public static string Def_ERRCD11 = "1011";//登记充值失败
        public static string Def_ERRCD12 = "1012";//调用公司接口取高佣金商品出现异常
        public static string Def_ERRCD13 = "1013";//数据反序列化处理异常
        public static string Def_ERRCD14 = "1014";//请求短连接工具没有对应的类型
        public static string Def_ERRCD15 = "1015";//通知对象列表为空
        public static string Def_ERRCD16 = "1016";//请求分类不存在
        public static string Def_ERRCD17 = "1017";//昵称为空
        public static string Def_ERRCD18 = "1018";//请求格式不正确
        public static string Def_ERRCD19 = "1019";//不是连接请求，参数错误
        public static string Def_ERRCD20 = "1020";//不是文本请求，参数错误
        #endregion

        #region 佣金比率
        /// <summary>
        /// 2元以内佣金率
        /// </summary>
        public static decimal Def_IndComm1 = 2;
        /// <summary>
        /// 5元以内佣金率
        /// </summary>
        public static decimal Def_IndComm2 = 5;
        /// <summary>
        /// 10元以内佣金率
        /// </summary>
        public static decimal Def_IndComm3 = 10;
        /// <summary>
        /// 50元以内佣金率
        /// </summary>
        public static decimal Def_IndComm4 = 50;
        /// <summary>
        /// 50元以上佣金率
        /// </summary>
        public static decimal Def_IndComm5 = 99999;
        /// <summary>
        /// 平台收入最低比率
        /// </summary>
        public static decimal Def_IndRate1 = 80;
        /// <summary>
        /// 平台收入中等比率
        /// </summary>
        public static decimal Def_IndRate2 = 70;
        /// <summary>
        /// 平台收入高比率
        /// </summary>
        public static decimal Def_IndRate3 = 60;
        /// <summary>
        /// 平台收入较高比率
        /// </summary>
        public static decimal Def_IndRate4 = 55;
        /// <summary>
        /// 平台收入标准比率
        /// </summary>
        public static decimal Def_IndRate5 = 50;
        /// <summary>
        /// 一级提成比例
        /// </summary>
        public static decimal Def_FirstRate = 10;
        /// <summary>
        /// 二级提成比例
        /// </summary>
        public static decimal Def_SecondRate = 5;
        /// <summary>
        /// 冻结金额：订单超过这个就冻结7天
        /// </summary>
        public static decimal Def_FrozenComm = 50;
        /// <summary>
        /// 冻结天数：订单冻结天数
        /// </summary>
        public static int Def_FrozenDays = 7;
        #endregion

        #region 单位积分
        /// <summary>
        /// 每一元取得积分数
        /// </summary>
        public static int Def_IntegralRate = 1;
        /// <summary>
        /// 积分倍数（积分激励用）
        /// </summary>
        public static int Def_IntegralUnitMagnitude = 1;
        /// <summary>
        /// 积分名称
        /// </summary>
        public static string Def_IntegralName = "积分";

        #endregion

        #region 绑定支付宝账号
        /// <summary>
        /// Lower and upper ends of an amount range, 0.01 and 1; the M suffix makes them decimal
        /// literals, so 0.01 is stored exactly.
        /// </summary>
        public static decimal Def_BindAlipaySendMin = 0.01M;
        public static decimal Def_BindAlipaySendMax = 1M;
        #endregion

        #region 签到

        /// <summary>
        /// 提现的时候是否支持小数点
        /// true：支持，false:整数
        /// </summary>
        public static bool Def_WithdrawIsInteger = false;
        /// <summary>
        /// 最小提现
        /// </summary>
        public static int Def_WithdrawMin = 10;
        /// <summary>
        /// 随时提现
        /// </summary>
        public static bool Def_WithdrawAnyTime = true;
        /// <summary>
        /// 每个月21号可以提现 
        /// </summary>
        public static bool Def_WithdrawMonthly21 = false;


        /// <summary>
        /// Stands apart from the three bands below and caps its own amount at 1.
        /// </summary>
        public static decimal Def_FristSignSendMax = 1;

        /// <summary>
        /// Three sign-in bands, each made of a bound, a rate and a maximum amount that share the
        /// band number in their names; the bounds rise 3, 10 and 99999.
        /// </summary>
        public static int Def_SignArea1 = 3;
        /// <summary>
        /// Across the bands the rates fall 80, 60 and 40 while the maximum amounts rise 3, 5 and
        /// 10, so each higher band pairs a lower rate with a larger maximum.
        /// </summary>
        public static int Def_SignArea1Rate = 80;
        public static decimal Def_SignArea1SendMax = 3;

        public static int Def_SignArea2 = 10;
        public static int Def_SignArea2Rate = 60;
        public static decimal Def_SignArea2SendMax = 5;

        /// <summary>
        /// 99999 sits far above the other two bounds, which leaves band 3 covering everything from
        /// just past 10 up to that value.
        /// </summary>
        public static int Def_SignArea3 = 99999;
        public static int Def_SignArea3Rate = 40;
        public static decimal Def_SignArea3SendMax = 10;
        /// <summary>
        /// 签到购物领红包开关 
        /// </summary>
        public static bool Def_SignAndShoping = false;
        /// <summary>
        /// 几小时一次
        /// </summary>
        public static int Def_SignTimeInterval = 24;
        #endregion

        #region 搜视频
        /// <summary>
        /// 福利积分
        /// </summary>
        public static decimal Def_VideoIntegral = 1M;
        /// <summary>
        /// 自定义视频解析接口地址
        /// </summary>
        public static string Def_VideoCustomInterface = "";
        /// <summary>
        /// 查看失败提示语
        /// </summary>
        public static string Def_VideoAnalysisPrompt1 = "@[昵称]\r\n" +
            "☆☆查看失败☆☆\r\n" +
            "每次需要扣除[所需积分][积分名称]，您剩余[剩余积分][积分名称]。\r\n" +
            "☆☆☆☆☆☆☆☆☆";
        /// <summary>
        /// 查看成功提示语
        /// </summary>
        public static string Def_VideoAnalysisPrompt2 = "@[昵称]\r\n" +
            "★★查看成功★★\r\n" +
            "地址：[地址]\r\n" +
            "本次扣除您[所需积分][积分名称]，剩余[剩余积分][积分名称]。\r\n" +
            "★★★★★★★★★";
        #endregion

        #region 导购返利
        /// <summary>
        /// 发送链接自动展开
        /// </summary>
        public static bool Def_OpenSendUrl = false;
        /// <summary>
        /// 带券行为结果提示语
        /// </summary>
        public static string Def_HaveCouponReply =
            "商品价格: [商品价格]元 优惠券: [优惠券优惠金额]元\r\n" +
            "券后价格:  [券后价格]元 返利金额: [返利金额][积分名称]";

        /// <summary>
        /// 非带券行为结果提示语
        /// </summary>
        public static string Def_NoCouponReply =
            "商品价格: [商品价格]元 优惠券: [优惠券优惠金额]元\r\n" +
            "券后价格:  [券后价格]元 返利金额: [返利金额][积分名称]";

        /// <summary>
        /// 淘口令生成渠道（淘口令巴士）
        /// </summary>
        public static bool Def_TklChannel1 = true;
        /// <summary>
        /// 淘口令生成渠道（联盟接口生成）
        /// </summary>
        public static bool Def_TklChannel2 = false;
        /// <summary>
        /// 随机淘口令生成格式
        /// </summary>
        public static bool Def_RandomTklCode = false;
        /// <summary>
        /// 短链接平台
        /// </summary>
        public static string Def_ShortUrlPlatform = "t.cn";

        /// <summary>
        /// 自动切换短连接平台
        /// </summary>
        public static bool Def_AutoChangePlat = false;

        /// <summary>
        /// 指定白名单转链
        /// </summary>
        public static bool Def_OpenWhite = false;
        /// <summary>
        /// 指定黑名单不转链
        /// </summary>
        public static bool Def_OpenBlack = false;
        /// <summary>
        /// 查找宝贝失败时昵称邮件通知起开关
        /// </summary>
        public static bool Def_LoseToMail = true;
        /// <summary>
        /// 查找宝贝失败时昵称邮件通知邮箱地址设置
        /// </summary>
        public static string Def_AdminMail = "";
        #endregion

        #region 提现设置
        /// <summary>
        /// 提现时向软件通知
        /// </summary>
        public static bool Def_WithdrawToAdmin = true;
        /// <summary>
        /// 提现时向微信ID通知
        /// </summary>
        public static string Def_AdminWxid = "";
        #endregion

        #region 会话关键词设置
        /// <summary>
        /// 提现指令
        /// </summary>
        public static string Def_Cmd_Withdraw = "提现";
        /// <summary>
        /// 查优惠指令
        /// </summary>
        public static string Def_Cmd_Daogou = @"查|买|搜|找|s";
        /// <summary>
        /// 邀请查询指令
        /// </summary>
        public static string Def_Cmd_Yaoqing = "邀请查询|下级明细";
        /// <summary>
        /// 订单查询指令
        /// </summary>
        public static string Def_Cmd_Dingdan = "订单查询|我的订单";
        /// <summary>
        /// 个人查询指令
        /// </summary>
        public static string Def_Cmd_Geren = "个人信息|余额";
        /// <summary>
        /// 帮助指令
        /// </summary>
        public static string Def_Cmd_Bangzhu = "帮助|怎么用";
        /// <summary>
        /// 签到指令
        /// </summary>
        public static string Def_Cmd_Qiandao = "抢红包|签到";
        /// <summary>
        /// 登记指令
        /// </summary>
        public static string Def_Cmd_Dengji = "登记";
        /// <summary>
        /// 支付宝登记开关
        /// </summary>
        public static bool Def_Dengji_Alipay = true;
        /// <summary>
        /// 微信登记开关
        /// </summary>
        public static bool Def_Dengji_Wx = false;
        /// <summary>
        /// 强制登记开关
        /// </summary>
        public static bool Def_Dengji_IsMust = true;

        #endregion

        #region 提示语
        /// <summary>
        /// 机器人提示语设置
        /// </summary>
        public static List<Tishiyu> Def_CMDTishiyu = new List<Tishiyu>() 
        {
            new Tishiyu() { id=1,name="帮助 提示语",variable="",prompt="☆☆您好，我是机器人助手☆☆\r\n" +
        "★省钱步骤：\r\n" +
        "★第一步：分享要购买的宝贝给机器人！\r\n" +
        "★第二步：通过返利地址，去下单！\r\n" +
        "★第三步：复制订单编号给机器人！\r\n" +
        "★最后步：确认收获后,就可得到返利！" },
            new Tishiyu() { id=2,name="导购=>成功 提示语",variable="[商品标题] [商品价格]\r\n" +
        "[优惠券优惠金额] [券后价格]\r\n" +
        "[淘口令] [积分名称] [返利金额]\r\n" +
        "[昵称] [下单短链]",prompt="☆☆优惠查询结果☆☆\r\n" +
        "【[商品标题]】\r\n" +
        "★原价格：[商品价格]元\r\n" +
        "★ 内部券：[优惠券优惠金额]元\r\n" +
        "★ 领券后：[券后价格]元\r\n" +
        "★ 预计返：[返利金额] [积分名称]\r\n" +
        "--------------\r\n"+
        "复制这条信息，打开👉手机淘宝👈即可领券下单\r\n" +
        "[淘口令]\r\n" +
        "☆☆☆☆☆☆☆☆☆☆☆☆" },
            new Tishiyu() { id=3,name="导购=>失败 提示语",variable="[商品标题] [商品价格]\r\n" +
        "[淘口令] [积分名称] [返利金额]\r\n" +
        "[昵称] [下单短链]",prompt="☆☆优惠查询结果☆☆\r\n" +
        "【[商品标题]】\r\n" +
        "★商品价格：[商品价格]元\r\n"+
        "--------------\r\n" +
        "★预计返：[返利金额] [积分名称]\r\n"+
        "--------------\r\n" +
        "复制这条信息，打开👉手机淘宝👈即可领券下单\r\n" +
        "[淘口令]\r\n" +
        "☆☆☆☆☆☆☆☆☆☆☆☆" },
            new Tishiyu() { id=4,name="邀请查询=>群 提示语",variable="[昵称] [邀请人数] [退群人数]\r\n" +
        "[在群人数] [下级总数] [总共提成]",prompt="@[昵称]\r\n" +
        "总共邀请：[邀请人数]\r\n" +
        "退群人数：[退群人数]\r\n" +
        "在群人数：[在群人数]\r\n" +
        "下级总数：[下级总数]\r\n" +
        "下级提成：[总共提成]" },
            new Tishiyu() { id=5,name="邀请查询=>私聊 提示语",variable="[昵称] [下级总数] [总共提成]\r\n" +
        "[一级总数] [一级提成] [二级总数] [二级提成]\r\n" +
        "[今日下级提成] [本月下级提成]",prompt="@[昵称]\r\n" +
        "总共邀请：[下级总数]\r\n" +
        "下级提成：[总共提成]\r\n" +
        "一级代理：[一级总数]\r\n" +
        "一级提成：[一级提成]\r\n" +
        "二级代理：[二级总数]\r\n" +
        "二级提成：[二级提成]\r\n" +
        "今日下级提成：[今日下级提成]\r\n" +
        "本月下级提成：[本月下级提成]" },
            new Tishiyu() { id=6,name="个人信息 提示语",variable="[昵称] [订单总数] [未结算总数] [未结算佣金]\r\n" +
        "[积分名称] [冻结单子] [冻结金额] [当前余额]\r\n" +
        "[正在提现] [总共提现] [用户组名] [总佣金]\r\n" +
        "[下级总数] [总共提成] [收款账号]",prompt="@[昵称]\r\n" +
        "订单总数：[订单总数]笔\r\n" +
        "未确认单：[未结算总数]笔\r\n" +
        "未确认单：[未结算佣金][积分名称]\r\n" +
        "冻结单子：[冻结单子]笔\r\n" +
        "冻结单子：[冻结金额][积分名称]\r\n" +
        "可以兑换：[当前余额][积分名称]\r\n" +
        "正在兑换：[正在提现][积分名称]\r\n" +
        "总共兑换：[总共提现][积分名称]\r\n" +
        "会员等级：[用户组名]\r\n" +
        "总共省下：[总佣金]（元）\r\n" +
        "下级总数：[下级总数]\r\n" +
        "下级提成：[总共提成]\r\n" +
        "收款账号：[收款账号]\r\n"+
        "订单明细：[订单记录]" },
            new Tishiyu() { id =7,name="提现指令=>成功 提示语",variable="[提现金额] [积分名称] [提现提交时间]",prompt="☆☆提现成功☆☆\r\n" +
        "已申请兑换“[提现金额]”[积分名称]！\r\n" +
        "客服在24小时内为您处理！\r\n" +
        "☆☆☆☆☆☆☆☆☆☆☆☆" },
            new Tishiyu() { id=8,name="提现指令=>失败 提示语",variable="[当前余额] [积分名称]\r\n" +
        "[提现限制金额]",prompt="☆☆提现失败☆☆\r\n" +
        "对不起，申请兑换失败！\r\n" +
        "您剩余“[当前余额]”[积分名称],超过[提现限制金额][积分名称]才能申请！\r\n" +
        "☆☆☆☆☆☆☆☆☆☆☆☆" },
            new Tishiyu() { id =9,name="提现指令=>未绑定身份 提示语",variable="[登记指令] [收款类型]",prompt="☆☆申请提现失败☆☆\r\n" +
        "申请失败,还不知道您账号！\r\n" +
        "请发送：\r\n" +
        "[登记指令] 姓名 [收款类型]\r\n" +
        "例如：登记 张三 13000000000\r\n" +
        "☆☆☆☆☆☆☆☆☆☆☆☆" },
            new Tishiyu() { id =10,name="提现结果=>成功自动提示 提示语",variable="[昵称] [提现金额] [处理时间]\r\n" +
        "[个人信息指令]",prompt="☆☆提现处理成功☆☆\r\n" +
        "@[昵称]\r\n" +
        "您的提现已处理\r\n" +
        "提现金额:[提现金额]元\r\n" +
        "时间:[处理时间]\r\n" +
        "发送 [个人信息指令] 查看账户详细\r\n" +
        "☆☆☆☆☆☆☆☆☆☆☆☆" },
            new Tishiyu() { id =11,name="提现结果=>失败自动提示 提示语",variable="[昵称] [失败原因]",prompt="☆☆提现处理失败☆☆\r\n" +
        "@[昵称]\r\n" +
        "提现失败\r\n" +
        "[失败原因]\r\n" +
        "☆☆☆☆☆☆☆☆☆☆☆☆" }, 
            new Tishiyu() { id =12,name="订单查询 提示语",variable="[昵称] [今日订单] [昨日订单]\r\n" +
        "[本月订单] [上月订单] [订单记录]",prompt="☆☆☆订单查询结果☆☆☆\r\n" +
        "@[昵称]\r\n" +
        "今日订单：[今日订单]笔\r\n" +
        "昨日订单：[昨日订单]笔\r\n" +
        "本月订单：[本月订单]笔\r\n" +
        "上月订单：[上月订单]笔\r\n" +
        "订单明细：[订单记录]\r\n" +
        "☆☆☆☆☆☆☆☆☆" },
            new Tishiyu() { id =13,name="抢红包=>成功 提示语",variable="[昵称] [红包金额] [累计抢到] [累计次数]\r\n" +
        "[积分名称]",prompt="@[昵称]\r\n" +
        "恭喜您,成功抢到一个红包！\r\n" +
        "红包金额：[红包金额][积分名称]\r\n" +
        "累计抢到：[累计抢到][积分名称]\r\n" +
        "累计次数：[累计次数]次" },
            new Tishiyu() { id =14,name="抢红包=>失败 提示语",variable="[昵称] [失败原因] [上次签到时间]",prompt="@[昵称]\r\n" +
        "[失败原因]" },
            new Tishiyu() { id=15,name="登记收款=>成功 提示语",variable="[昵称] [赠送金额] [积分名称]\r\n" +
        "[当前余额]",prompt="☆☆登记收款账号成功☆☆\r\n" +
        "@[昵称]\r\n" +
        "登记成功、系统赠送[赠送金额][积分名称],剩余[当前余额][积分名称]！\r\n"+
        "☆☆☆☆☆☆☆☆☆☆☆☆" },
            new Tishiyu() { id = 16,name="登记收款=>失败 已登记 提示语",variable="[昵称] [收款类型]",prompt="☆☆登记收款账号重复☆☆\r\n" +
        "@[昵称]\r\n" +
        "您已绑定了[收款类型]，如需修改请联系管理员\r\n" +
        "☆☆☆☆☆☆☆☆☆☆☆☆" },
            new Tishiyu() { id = 25,name="登记收款=>失败 被占用 提示语",variable="[昵称] [收款类型]",prompt="☆☆登记收款账号失败☆☆\r\n" +
        "@[昵称]\r\n" +
        "该[收款类型]已经被他人绑定了\r\n" +
        "☆☆☆☆☆☆☆☆☆☆☆☆" },
            new Tishiyu() { id=17,name="绑定下线被占用 提示语",variable="[昵称]",prompt="☆☆绑定下线失败☆☆\r\n" +
        "微信名字：[昵称]\r\n" +
        "该好友已经绑定了上线，无法继续绑定\r\n" +
        "☆☆☆☆☆☆☆☆☆☆☆☆" },
            new Tishiyu() { id=18,name="绑定下线成功 提示语",variable="[昵称] [一级提成]",prompt="☆☆绑定下线成功☆☆\r\n" +
        "绑定下线成员：[昵称]\r\n" +
        "以后该下线购物你将享受[一级提成]%提成，同时下线推广的新成员购物你也享受多级提成\r\n" +
        "☆☆☆☆☆☆☆☆☆☆☆☆" },
            new Tishiyu() { id=19,name="淘宝账号未登陆 提示语",variable="[昵称]",prompt="@[昵称],系统未登陆,请联系管理员" }, 
            new Tishiyu() { id=20,name="商品没有参加淘客推广 提示语",variable="[昵称]",prompt="@[昵称],该宝贝没有优惠策略" },
            new Tishiyu() { id=21,name="宝贝链接搜索结果 提示语",variable="[昵称]\r\n" +
        "[商品标题] [商品价格] [优惠券金额]\r\n" +
        "[返利金额] [积分名称] [下单短链]\r\n" +
        "[淘口令]",prompt="☆☆查询成功☆☆\r\n" +
        "@[昵称]\r\n"+
        "【[商品标题]】\r\n"+
        "★商品价格：[商品价格]\r\n" +
        "★优惠券【[优惠券金额]】元\r\n" +
        "★券后价格：[券后价格]元\r\n" +
        "★下单获得：【[返利金额]】[积分名称]。\r\n" +
        "请通过连接[下单短链]\r\n" +
        "或复制这条信息，打开👉手机淘宝👈即可领券下单\r\n" +
        "[淘口令]\r\n" +
        "☆☆☆☆☆☆☆☆☆☆☆☆" },
            new Tishiyu() { id=22,name="正在查询 提示语",variable="[昵称]",prompt="@[昵称],正在查询......" },
            new Tishiyu() { id=23,name="禁止链接搜索回复 提示语",variable="[昵称]",prompt="☆☆禁止连接搜索☆☆\r\n" +
        "@[昵称],已关闭连接搜索。\r\n" +
        "请发送：买 商品标题\r\n" +
        "机器人会通过标题,为您查找心仪产品\r\n"+
        "☆☆☆☆☆☆☆☆☆☆☆☆" },
            new Tishiyu() { id=24,name="入群欢迎语 提示语",variable="[邀请人] [被邀请人昵称] [在群人数]\r\n" +
        "[下级总数] [退群人数]",prompt="☆☆入群验证通过☆☆\r\n" +
        "欢迎“[被邀请人昵称]”加入本群！\r\n" +
        "☆☆☆☆☆☆☆☆☆☆☆☆" },
            new Tishiyu() { id=26,name="添加好友欢迎语 提示语",variable="",prompt="☆☆好友验证通过☆☆\r\n" +
        "您好，我是省钱小助理。\r\n" +
        "1、通过手机淘宝分享宝贝给我。\r\n" +
        "2、我会给您找优惠券及积分通道。\r\n"+
        "3、付款后发送单号确认付款。\r\n"+
        "4、收货好评后赠送您积分。\r\n"+
        "注意：积分可以兑换红包、话费等。\r\n" +
        "☆☆☆☆☆☆☆☆☆☆☆☆"},
            new Tishiyu() { id=27,name="京东链接搜索结果 提示语",variable="[昵称]\r\n" +
        "[商品标题] [商品价格] [优惠券金额]\r\n" +
        "[返利金额] [积分名称] [下单短链]\r\n" +
        "[券后价格]",prompt="☆☆查询成功☆☆\r\n" +
        "@[昵称]\r\n"+
        "【[商品标题]】\r\n"+
        "★商品价格：[商品价格]\r\n" +
        "★优惠券【[优惠券金额]】元\r\n" +
        "★券后价格：[券后价格]元\r\n" +
        "★下单获得：【[返利金额]】[积分名称]。\r\n" +
        "请通过连接[下单短链]领券下单\r\n" +
        "☆☆☆☆☆☆☆☆☆☆☆☆" }

        };
        #endregion

        #region 绑单设置
        /// <summary>
        /// 订单维权时邮件通知客户
        /// </summary>
        public static bool Def_OrderStatusChangeNotified = true;
        /// <summary>
        /// 仅在私聊的情况下绑定订单
        /// </summary>
        public static bool Def_OnlyPrivateChatBoundOrder = false;
        /// <summary>
        /// 订单识别开关
        /// </summary>
        public static bool Def_IdentificationOrder = true;
        /// <summary>
        /// 订单超过60天推送到后台
        /// </summary>
        public static bool Def_AM4OrderFor60Days = true;
        /// <summary>
        /// 订单开始同步日期
        /// </summary>
        public static DateTime Def_SynchroFromDay = DateTime.Now.AddDays(-7);
        /// <summary>
        /// 订单开始绑定天数
        /// </summary>
        public static int Def_BoundOrderDays = 0;
        /// <summary>
        /// 订单同步时间
        /// </summary>
        public static int Def_OrderSynchroTime = 5;
        /// <summary>
        /// 绑单超时时间
        /// </summary>
        public static int Def_BindQueueTimeOut = 20;
        /// <summary>
        /// 公司绑单是否要结算
        /// </summary>
        public static bool Def_BindCompIsSettle = false;

        /// <summary>
        /// 订单状态机器人提示语设置
        /// </summary>
        public static List<Tishiyu> Def_OrderTishiyu = new List<Tishiyu>() {
            new Tishiyu() { id = 1, name = "绑定订单中 提示语",variable = "[昵称]",prompt = "@[昵称],绑定中请稍等..." },
            new Tishiyu() { id = 2, name = "订单重复绑定（本人） 提示语", variable = "[昵称] [订单号] [订单状态]",prompt = "☆☆订单重复绑定☆☆\r\n@[昵称]\r\n[订单号]\r\n已经认领过了，目前订单状态[订单状态]\r\n☆☆☆☆☆☆☆☆☆☆☆☆" },
            new Tishiyu() { id = 3, name = "订单已被他人认领 提示语", variable = "[昵称] [订单号]", prompt = "☆☆订单已被他人绑定☆☆\r\n@[昵称]\r\n[订单号]\r\n该订单已经被其他用户绑定\r\n☆☆☆☆☆☆☆☆☆☆☆☆" },
            new Tishiyu() { id = 4, name = "订单更新中 提示语", variable = "[昵称]", prompt = "@[昵称]\r\n系统正在更新订单,该订单已经在绑定队列" },
            new Tishiyu() { id = 13, name = "绑单加入队列 提示语", variable = "[昵称] [超时时间]", prompt = "☆☆订单绑定加入队列☆☆\r\n@[昵称]\r\n已为您添加到后台队列,[超时时间]分钟内通知您结果。\r\n☆☆☆☆☆☆☆☆☆☆☆☆" },
            new Tishiyu() { id = 14, name = "绑单队列超时 提示语", variable = "[昵称] [订单号] [提交时间]", prompt = "☆☆队列绑定超时☆☆\r\n@[昵称]\r\n很抱歉,您的订单未找到。\r\n订单编号：[订单号]\r\n提交时间：[提交时间]\r\n☆☆☆☆☆☆☆☆☆☆☆☆" },
            new Tishiyu() { id = 5, name = "订单绑定失败 提示语", variable = "[昵称] [订单号]", prompt = "☆☆订单绑定失败☆☆\r\n@[昵称]\r\n[订单号]\r\n不存在,请检查是否付款\r\n☆☆☆☆☆☆☆☆☆☆☆☆" },
            new Tishiyu() { id = 6, name = "订单绑定成功 提示语", variable = "[昵称] [订单号]\r\n[券后价格] [商品数]\r\n[返利金额] [积分名称]", prompt = "☆☆订单绑定成功☆☆\r\n@[昵称]\r\n[订单号]\r\n绑定成功，付款：[券后价格]元，商品数：[商品数]\r\n确认好评后奖励“[返利金额]”[积分名称]\r\n☆☆☆☆☆☆☆☆☆☆☆☆" },
            new Tishiyu() { id = 15, name = "自动跟单成功 提示语", variable = "[昵称] [订单号]\r\n[券后价格] [商品数]\r\n[返利金额] [积分名称]", prompt = "☆☆自动跟单成功☆☆\r\n@[昵称]\r\n[订单号]\r\n绑定成功，付款：[券后价格]元，商品数：[商品数]\r\n确认好评后奖励“[返利金额]”[积分名称]\r\n☆☆☆☆☆☆☆☆☆☆☆☆" },
            new Tishiyu() { id = 7, name = "订单失效提醒 提示语", variable = "[昵称] [订单号]",prompt = "☆☆订单失效提醒☆☆\r\n@[昵称]\r\n[订单号]\r\n没有交易成功,已删除该订单\r\n☆☆☆☆☆☆☆☆☆☆☆☆" },
            new Tishiyu() { id = 8, name = "订单维权提醒 提示语", variable = "[昵称] [订单号]",prompt = "☆☆订单维权提醒☆☆\r\n@[昵称]\r\n[订单号]\r\n由于您参与维权退款,将无法获得奖励\r\n☆☆☆☆☆☆☆☆☆☆☆☆" },
            new Tishiyu() { id = 9, name = "订单冻结提醒 提示语", variable = "[昵称] [订单号] [结算时间]\r\n[返利金额] [积分名称]",prompt = "☆☆订单冻结提醒☆☆\r\n@[昵称]\r\n[订单号]\r\n已确认收获,系统将“[结算时间]”,奖励您[返利金额][积分名称]\r\n☆☆☆☆☆☆☆☆☆☆☆☆" },
            new Tishiyu() { id = 10, name = "订单结算提醒 提示语", variable = "[昵称] [订单号]\r\n[返利金额] [积分名称]\r\n[当前余额]",prompt = "☆☆订单结算提醒☆☆\r\n@[昵称]\r\n[订单号]\r\n完成购物,奖励您[返利金额][积分名称],您剩余[当前余额][积分名称]\r\n☆☆☆☆☆☆☆☆☆☆☆☆" },
            new Tishiyu() { id = 11, name = "下线订单结算提醒 提示语", variable = "[昵称]\r\n[下线级别] [下线昵称] [推广佣金]\r\n[总共提成] [当前余额] [积分名称]",prompt = "☆☆下级订单结算提醒☆☆\r\n@[昵称]\r\n★下线：[下线级别][下线昵称]\r\n★成功购物，奖励您\r\n★推广佣金：[推广佣金][积分名称]\r\n★总佣金：[总共提成][积分名称]\r\n★当前余额：[当前余额][积分名称]\r\n☆☆☆☆☆☆☆☆☆☆☆☆" },
            new Tishiyu() { id = 12, name = "订单绑定超时 提示语", variable = "[昵称] [订单号] [绑定时限]",prompt = "☆☆订单超时提醒☆☆\r\n@[昵称]\r\n[订单号]\r\n该订单号已超过绑定时限，请下单后[绑定时限]天内及时绑定\r\n☆☆☆☆☆☆☆☆☆☆☆☆" },
            new Tishiyu() { id = 16, name = "完结订单绑定 提示语", variable = "[昵称] [订单号]\r\n[券后价格] [商品数]",prompt = "☆☆完结订单绑定提醒☆☆\r\n@[昵称]\r\n[订单号]\r\n绑定成功，付款：[券后价格]元，商品数：[商品数]\r\n该订单已经完结，无法获得实际奖励，请于收货前及时绑定\r\n☆☆☆☆☆☆☆☆☆☆☆☆" },
        };
        #endregion

        #region 客服回復
        /// <summary>
        /// 私聊问题回复语开关
        /// </summary>
        public static bool Def_TLPrivateQAFlg = false;
        /// <summary>
        /// 群聊问题回复语开关
        /// </summary>
        public static bool Def_TLGroupQAFlg = false;
        /// <summary>
        /// 强制私聊回复语
        /// </summary>
        public static string Def_TLQAResponse = "#";
        /// <summary>
        /// 私聊问题回复语开关
        /// </summary>
        public static bool Def_PrivateQAFlg = false;
        /// <summary>
        /// 群聊问题回复语开关
        /// </summary>
        public static bool Def_GroupQAFlg = false;
        /// <summary>
        /// 客服回復
        /// </summary>
        public static string Def_QAResponse = "";

        /// <summary>
        /// 网址回复开关
        /// </summary>
        public static bool Def_OpenWebsiteReply = true;
        /// <summary>
        /// 网址回复
        /// </summary>
        public static string Def_WebsiteReply = "";

        /// <summary>
        /// 回复尾巴开关
        /// </summary>
        public static bool Def_OpenReplytails = true;
        /// <summary>
        /// 回复尾巴
        /// </summary>
        public static string Def_Replytails = "☆此为试用版";
        /// <summary>
        /// 被动触发开关 
        /// </summary>
        public static bool Def_PassiveTrigger = false;


        #endregion
    }
    /// <summary>
    /// Record for one editable reply template; instances live in the Def_CMDTishiyu and
    /// Def_OrderTishiyu lists of MyDefaultData.
    /// </summary>
    public class Tishiyu
    {
        /// <summary>
        /// ids are not in list order (25 comes after 16, and 13 and 14 sit between 4 and 5), and
        /// the two lists reuse the same numbers, so a template has to be found by id within one
        /// list, not by position or across lists.
        /// </summary>
        public int id { get; set; }

        /// <summary>
        /// A display label made of a command or event part and a result part; it is not used as a
        /// key anywhere in this type.
        /// </summary>
        public string name { get; set; }

        /// <summary>
        /// The bracketed token names offered for this template, separated by spaces and CRLF line
        /// breaks; it is an empty string when a template takes no tokens.
        /// </summary>
        public string variable { get; set; }

        /// <summary>
        /// The reply text, with CRLF line breaks and bracketed tokens left as literal text; this
        /// type never replaces them.
        /// </summary>
        public string prompt { get; set; }

    }
}

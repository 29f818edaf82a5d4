/*
 * Resets the user settings in MyUserSettings to the defaults held in MyDefaultData. InitSet copies
 * each scalar default across one assignment at a time. The two prompt lists, User_CMDTishiyu and
 * User_OrderTishiyu, keep their existing list instances: the helpers clear them and then refill
 * them with the default entries. Calling InitSet throws away every value the user has changed. It
 * can run any number of times without prompt entries piling up.
 */
namespace SYDARIX
{
    class MySettingsInit
    {
        /// <summary>
        /// 全局变量默认赋值初始化
        /// </summary>
        public static void InitSet()
        {
            // Each setting is copied on its own line. A new field added to MyUserSettings needs a
            // matching line here, or a reset leaves its current value untouched.
            MyUserSettings.User_WxHid = MyDefaultData.Def_WxHid;
            MyUserSettings.User_AppKey = MyDefaultData.Def_AppKey;
            MyUserSettings.User_AppSecret = MyDefaultData.Def_AppSecret;
            MyUserSettings.User_IndComm1 = MyDefaultData.Def_IndComm1;
            MyUserSettings.User_IndComm2 = MyDefaultData.Def_IndComm2;
            MyUserSettings.User_IndComm3 = MyDefaultData.Def_IndComm3;
            MyUserSettings.User_IndComm4 = MyDefaultData.Def_IndComm4;
            MyUserSettings.User_IndComm5 = MyDefaultData.Def_IndComm5;
            MyUserSettings.User_IndRate1 = MyDefaultData.Def_IndRate1;
            MyUserSettings.User_IndRate2 = MyDefaultData.Def_IndRate2;
            MyUserSettings.User_IndRate3 = MyDefaultData.Def_IndRate3;
            MyUserSettings.User_IndRate4 = MyDefaultData.Def_IndRate4;
            MyUserSettings.User_IndRate5 = MyDefaultData.Def_IndRate5;
            // The first- and second-level rates are copied as a pair, next to the five
            // IndComm/IndRate pairs above.
            MyUserSettings.User_FirstRate = MyDefaultData.Def_FirstRate;
            MyUserSettings.User_SecondRate = MyDefaultData.Def_SecondRate;
            MyUserSettings.User_FrozenComm = MyDefaultData.Def_FrozenComm;
            MyUserSettings.User_FrozenDays = MyDefaultData.Def_FrozenDays;
            MyUserSettings.User_IntegralRate = MyDefaultData.Def_IntegralRate;
            MyUserSettings.User_IntegralUnitMagnitude = MyDefaultData.Def_IntegralUnitMagnitude;
            MyUserSettings.User_IntegralName = MyDefaultData.Def_IntegralName;
            MyUserSettings.User_BindAlipaySendMin = MyDefaultData.Def_BindAlipaySendMin;
            MyUserSettings.User_BindAlipaySendMax = MyDefaultData.Def_BindAlipaySendMax;
            // The withdraw rules (integer-only, minimum, any-time, monthly) are reset together.
            // They are independent flags and values, so their order does not matter.
            MyUserSettings.User_WithdrawIsInteger = MyDefaultData.Def_WithdrawIsInteger;
            MyUserSettings.User_WithdrawMin = MyDefaultData.Def_WithdrawMin;
            MyUserSettings.User_WithdrawAnyTime = MyDefaultData.Def_WithdrawAnyTime;
            MyUserSettings.User_WithdrawMonthly21 = MyDefaultData.Def_WithdrawMonthly21;
            MyUserSettings.User_FristSignSendMax = MyDefaultData.Def_FristSignSendMax;
            
            // Sign areas come in triples of bound, rate and send-max for areas 1 to 3. Adding an
            // area means adding all three fields here.
            MyUserSettings.User_SignArea1 = MyDefaultData.Def_SignArea1;
            MyUserSettings.User_SignArea1Rate = MyDefaultData.Def_SignArea1Rate;
            MyUserSettings.User_SignArea1SendMax = MyDefaultData.Def_SignArea1SendMax;
            MyUserSettings.User_SignArea2 = MyDefaultData.Def_SignArea2;
            MyUserSettings.User_SignArea2Rate = MyDefaultData.Def_SignArea2Rate;
            MyUserSettings.User_SignArea2SendMax = MyDefaultData.Def_SignArea2SendMax;
            MyUserSettings.User_SignArea3 = MyDefaultData.Def_SignArea3;
            MyUserSettings.User_SignArea3Rate = MyDefaultData.Def_SignArea3Rate;
            MyUserSettings.User_SignArea3SendMax = MyDefaultData.Def_SignArea3SendMax;
            MyUserSettings.User_SignAndShoping = MyDefaultData.Def_SignAndShoping;
            MyUserSettings.User_SignTimeInterval = MyDefaultData.Def_SignTimeInterval;
            MyUserSettings.User_VideoIntegral = MyDefaultData.Def_VideoIntegral;
            MyUserSettings.User_VideoCustomInterface = MyDefaultData.Def_VideoCustomInterface;
            MyUserSettings.User_VideoAnalysisPrompt1 = MyDefaultData.Def_VideoAnalysisPrompt1;
            MyUserSettings.User_VideoAnalysisPrompt2 = MyDefaultData.Def_VideoAnalysisPrompt2;
            MyUserSettings.User_OpenSendUrl = MyDefaultData.Def_OpenSendUrl;
            MyUserSettings.User_HaveCouponReply = MyDefaultData.Def_HaveCouponReply;
            MyUserSettings.User_NoCouponReply = MyDefaultData.Def_NoCouponReply;

            // The two Tkl channels, the random-code switch, the short-URL platform and the
            // auto-change switch are reset as one group.
            MyUserSettings.User_TklChannel1 = MyDefaultData.Def_TklChannel1;
            MyUserSettings.User_TklChannel2 = MyDefaultData.Def_TklChannel2;
            MyUserSettings.User_RandomTklCode = MyDefaultData.Def_RandomTklCode;
            MyUserSettings.User_ShortUrlPlatform = MyDefaultData.Def_ShortUrlPlatform;
            MyUserSettings.User_AutoChangePlat = MyDefaultData.Def_AutoChangePlat;

            // The white and black list switches are reset here. Only the switches change; any rows
            // already stored in those tables stay as they are.
            MyUserSettings.User_OpenWhite = MyDefaultData.Def_OpenWhite;
            MyUserSettings.User_OpenBlack = MyDefaultData.Def_OpenBlack;

            MyUserSettings.User_LoseToMail = MyDefaultData.Def_LoseToMail;
            MyUserSettings.User_AdminMail = MyDefaultData.Def_AdminMail;
            MyUserSettings.User_WithdrawToAdmin = MyDefaultData.Def_WithdrawToAdmin;
            MyUserSettings.User_AdminWxid = MyDefaultData.Def_AdminWxid;

            // The command keywords reset here are the words the user types. Their reply texts are
            // restored separately by CMDTishiyu_Init below.
            MyUserSettings.User_Cmd_Withdraw = MyDefaultData.Def_Cmd_Withdraw;
            MyUserSettings.User_Cmd_Daogou = MyDefaultData.Def_Cmd_Daogou;
            MyUserSettings.User_Cmd_Yaoqing = MyDefaultData.Def_Cmd_Yaoqing;
            MyUserSettings.User_Cmd_Dingdan = MyDefaultData.Def_Cmd_Dingdan;
            MyUserSettings.User_Cmd_Geren = MyDefaultData.Def_Cmd_Geren;
            MyUserSettings.User_Cmd_Bangzhu = MyDefaultData.Def_Cmd_Bangzhu;
            MyUserSettings.User_Cmd_Qiandao = MyDefaultData.Def_Cmd_Qiandao;

            MyUserSettings.User_Cmd_Dengji = MyDefaultData.Def_Cmd_Dengji;
            MyUserSettings.User_Dengji_Alipay = MyDefaultData.Def_Dengji_Alipay;
            MyUserSettings.User_Dengji_Wx = MyDefaultData.Def_Dengji_Wx;
            MyUserSettings.User_Dengji_IsMust = MyDefaultData.Def_Dengji_IsMust;
            // The command prompt list is refilled after the Dengji settings. The list is replaced
            // as a whole, not merged, so any custom prompt entries are lost.
            CMDTishiyu_Init();

            MyUserSettings.User_OrderStatusChangeNotified = MyDefaultData.Def_OrderStatusChangeNotified;
            MyUserSettings.User_OnlyPrivateChatBoundOrder = MyDefaultData.Def_OnlyPrivateChatBoundOrder;
            MyUserSettings.User_IdentificationOrder = MyDefaultData.Def_IdentificationOrder;
            MyUserSettings.User_AM4OrderFor60Days = MyDefaultData.Def_AM4OrderFor60Days;
            MyUserSettings.User_SynchroFromDay = MyDefaultData.Def_SynchroFromDay;
            MyUserSettings.User_BoundOrderDays = MyDefaultData.Def_BoundOrderDays;
            MyUserSettings.User_OrderSynchroTime = MyDefaultData.Def_OrderSynchroTime;
            MyUserSettings.User_BindQueueTimeOut = MyDefaultData.Def_BindQueueTimeOut;
            MyUserSettings.User_BindCompIsSettle = MyDefaultData.Def_BindCompIsSettle;
            // The order prompt list is refilled after the order-sync settings, using the same
            // clear-then-add pattern.
            OrderTishiyu_Init();

            MyUserSettings.User_TLPrivateQAFlg = MyDefaultData.Def_TLPrivateQAFlg;
            MyUserSettings.User_TLGroupQAFlg = MyDefaultData.Def_TLGroupQAFlg;
            MyUserSettings.User_TLQAResponse = MyDefaultData.Def_TLQAResponse;

            MyUserSettings.User_PrivateQAFlg = MyDefaultData.Def_PrivateQAFlg;
            MyUserSettings.User_GroupQAFlg = MyDefaultData.Def_GroupQAFlg;
            MyUserSettings.User_QAResponse = MyDefaultData.Def_QAResponse;

            MyUserSettings.User_OpenWebsiteReply = MyDefaultData.Def_OpenWebsiteReply;
            MyUserSettings.User_WebsiteReply = MyDefaultData.Def_WebsiteReply;

            MyUserSettings.User_OpenReplytails = MyDefaultData.Def_OpenReplytails;
            MyUserSettings.User_Replytails = MyDefaultData.Def_Replytails;

            MyUserSettings.User_PassiveTrigger = MyDefaultData.Def_PassiveTrigger;
        }
        

        private static void CMDTishiyu_Init()
        {
            // Clearing first keeps repeated InitSet calls from appending a second copy of every
            // default prompt.
            MyUserSettings.User_CMDTishiyu.Clear();
            // The default entries are added in their stored order. If Def_CMDTishiyu is empty, the
            // user list ends up empty.
            foreach (Tishiyu item in MyDefaultData.Def_CMDTishiyu)
            {
                MyUserSettings.User_CMDTishiyu.Add(item);
            }
        }

        private static void OrderTishiyu_Init()
        {
            // Clearing first has the same purpose as in CMDTishiyu_Init: a second reset must not
            // duplicate the order prompts.
            MyUserSettings.User_OrderTishiyu.Clear();
            foreach (Tishiyu item in MyDefaultData.Def_OrderTishiyu)
            {
                MyUserSettings.User_OrderTishiyu.Add(item);
            }
        }
    }
}

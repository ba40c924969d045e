/// <summary>
/// 聊天协议配置：请求/返回的消息类型和聊天内容类型。
/// Request and reply types are the wire numbers of the "type" field: one number per name, so a
/// request and its reply share it. They follow the order of ChatMsgMgr.MsgTranslate.
/// </summary>
public class ChatDataConfig
{
    /// <summary>
    /// 客户端请求类型
    /// </summary>
    public enum MSG_REQ_TYPE
    {
        /// <summary>
        /// Request numbers have gaps where only the server sends a type: 1, 3 to 5, 11 to 13 and 19
        /// exist only in MSG_RSP_TYPE.
        /// </summary>
        login = 2,              //登陆聊天服务器
        search = 6,             //搜索玩家
        chat = 7,               //发送聊天消息
        /// <summary>
        /// receive has no entry of the same number in MSG_RSP_TYPE, so it is the only request with
        /// no matching reply type.
        /// </summary>
        receive = 8,            //确认收到消息(chatIndex已存储)
        history = 9,            //请求聊天记录索引
        history_detail = 10,    //请求聊天记录详情
        gift_seed = 14,         //赠送种子
        gift_gold = 15,         //赠送金币
        accept_gift = 16,       //领取礼物
        search_new = 17,        //获取推荐新好友列表
        send_invite = 18,       //发送好友邀请
        search_invite = 20,     //获取好友邀请列表
        accept_invite = 21,     //同意/拒绝好友邀请
        get_chatset = 22,       //获取聊天设置
        set_chatset = 23,       //修改聊天设置
    }

    /// <summary>
    /// 服务端返回类型
    /// </summary>
    public enum MSG_RSP_TYPE
    {
        /// <summary>
        /// error, room_info, player_in, player_out, buy_diamond, update_gold, help_gold,
        /// receive_invite and new_mail have no request of the same number.
        /// </summary>
        error = 1,              //命令执行失败
        login = 2,              //登陆成功
        room_info = 3,          //房间数据
        player_in = 4,          //玩家进入房间
        player_out = 5,         //玩家离开房间
        search = 6,             //搜索玩家返回
        chat = 7,               //聊天消息推送
        history = 9,            //聊天记录索引返回
        history_detail = 10,    //聊天记录详情返回
        buy_diamond = 11,       //购买钻石
        update_gold = 12,       //金币更新
        help_gold = 13,         //金币救济
        gift_seed = 14,         //赠送种子返回
        gift_gold = 15,         //赠送金币返回
        accept_gift = 16,       //领取礼物返回
        search_new = 17,        //推荐新好友列表返回
        send_invite = 18,       //发送好友邀请返回
        receive_invite = 19,    //收到好友邀请
        search_invite = 20,     //好友邀请列表返回
        accept_invite = 21,     //同意/拒绝好友邀请返回
        get_chatset = 22,       //获取聊天设置返回
        set_chatset = 23,       //修改聊天设置返回
        new_mail = 24,          //新邮件提示
    }

    /// <summary>
    /// 聊天消息内容类型(mtype)，MsgBoxMgr 显示时使用
    /// </summary>
    public enum CHAT_MSG_TYPE
    {
        /// <summary>
        /// These are the same mtype values as CHATMSG_STR_TYPE below, 1 to 6 in the same order.
        /// They are unrelated to the gift_seed and gift_gold request numbers 14 and 15.
        /// </summary>
        text = 1,       //文字
        img = 2,        //图片
        gift_tip = 3,   //赠送提示
        emoji = 4,      //表情
        gift_seed = 5,  //种子红包
        gift_gold = 6,  //金币红包
    }

    /// <summary>
    /// 聊天消息内容类型(mtype)，会话列表显示最后一条消息时使用
    /// </summary>
    public enum CHATMSG_STR_TYPE
    {
        /// <summary>
        /// Keep in step with CHAT_MSG_TYPE: both enums name the same mtype values, so a value added
        /// to one needs the other.
        /// </summary>
        text = 1,           //文字
        image = 2,          //[图片]
        gift = 3,           //[礼物消息]
        emotion = 4,        //[表情]
        seedEnvelope = 5,   //[种子红包]
        coinEnvelope = 6,   //[金币红包]
    }
}

// 聊天请求体：由 ChatMsgMgr.SendMsg 经 JsonMapper.ToJson 序列化发送(public 字段即 JSON 字段)。
// "type" is the wire number of ChatDataConfig.MSG_REQ_TYPE; the other field names are the ones
// the server's replies use.

/// <summary>
/// 发送聊天消息 (mtype: ChatDataConfig.CHAT_MSG_TYPE)
/// </summary>
public class HWChat_ARG_ReqSend
{
    public int type;
    public int to;
    public int mtype;
    public string str;

    public HWChat_ARG_ReqSend(ChatDataConfig.MSG_REQ_TYPE type, int user, int mtype, string str)
    {
        this.type = (int)type;
        this.to = user;
        this.mtype = mtype;
        this.str = str;
    }
}

/// <summary>
/// 搜索玩家；flag 原样随返回带回，"1" 表示添加好友界面的搜索，空为普通搜索
/// </summary>
public class HWChat_ARG_UserSearch
{
    public int type;
    public int UserID;
    public string flag;

    public HWChat_ARG_UserSearch(ChatDataConfig.MSG_REQ_TYPE type, int user)
    {
        this.type = (int)type;
        this.UserID = user;
        this.flag = string.Empty;
    }

    public HWChat_ARG_UserSearch(ChatDataConfig.MSG_REQ_TYPE type, int user, int flag)
    {
        this.type = (int)type;
        this.UserID = user;
        this.flag = flag.ToString();
    }
}

/// <summary>
/// 获取推荐新好友列表
/// </summary>
public class HWChat_ARG_NewListReq
{
    public int type;

    public HWChat_ARG_NewListReq(ChatDataConfig.MSG_REQ_TYPE type)
    {
        this.type = (int)type;
    }
}

/// <summary>
/// 发送好友邀请；users 为 "id1,id2,..."，msg 为验证消息
/// </summary>
public class HWChat_ARG_SendInvite
{
    public int type;
    public string users;
    public string msg;

    public HWChat_ARG_SendInvite(ChatDataConfig.MSG_REQ_TYPE type, string users, string msg)
    {
        this.type = (int)type;
        this.users = users;
        this.msg = msg;
    }
}

/// <summary>
/// 赠送种子
/// </summary>
public class HWChat_ARG_GiftSeedReqSend
{
    public int type;
    public int seedID;
    public int seedCnt;
    public int to;

    public HWChat_ARG_GiftSeedReqSend(ChatDataConfig.MSG_REQ_TYPE type, int seedID, int seedCnt, int user)
    {
        this.type = (int)type;
        this.seedID = seedID;
        this.seedCnt = seedCnt;
        this.to = user;
    }
}

/// <summary>
/// 赠送金币
/// </summary>
public class HWChat_ARG_GiftGoldReqSend
{
    public int type;
    public long gold;
    public int to;

    public HWChat_ARG_GiftGoldReqSend(ChatDataConfig.MSG_REQ_TYPE type, long gold, int user)
    {
        this.type = (int)type;
        this.gold = gold;
        this.to = user;
    }
}

/// <summary>
/// 领取礼物
/// </summary>
public class HWChat_ARG_RecvGiftReqSend
{
    public int type;
    public long giftID;

    public HWChat_ARG_RecvGiftReqSend(ChatDataConfig.MSG_REQ_TYPE type, long giftID)
    {
        this.type = (int)type;
        this.giftID = giftID;
    }
}

/// <summary>
/// 请求与某玩家的聊天记录索引 (minIndex 到 maxIndex)，服务端以 history 返回 indexList
/// </summary>
public class HWChat_ARG_ReqHistory
{
    public int type;
    public int UserID;
    public string minIndex;
    public string maxIndex;

    public HWChat_ARG_ReqHistory(ChatDataConfig.MSG_REQ_TYPE type, int user, string minIndex, string maxIndex)
    {
        this.type = (int)type;
        this.UserID = user;
        this.minIndex = minIndex;
        this.maxIndex = maxIndex;
    }
}

/// <summary>
/// 请求本地没有的聊天记录详情；indexList 为 "index1,index2,..."，服务端以 history_detail 返回 chatList
/// </summary>
public class HWChat_ARG_ReqHistoryDetail
{
    public int type;
    public string indexList;

    public HWChat_ARG_ReqHistoryDetail(ChatDataConfig.MSG_REQ_TYPE type, string indexList)
    {
        this.type = (int)type;
        this.indexList = indexList;
    }
}

/*
 * Defines the protocol's command ids, event types and the request and reply bodies that
 * Net.Message serializes as JSON; the bodies keep their data in public fields, which its options
 * include. HallStart sends CS_GET_ACTIVE_CENTER_REQ and CS_GET_NOTICE_REQ with no body, then
 * CS_GET_ACTIVE_INFO_REQ with the running event's type, and reads each reply back into these
 * classes.
 */
using System.Collections.Generic;

// The game protocol's messages and enums, as the server and the client exchange them.
namespace tf {
    public enum CSCmdType {
        /// <summary>
        /// Ids count up from this 1, so CS_GET_NOTICE_REQ is 5; inserting a member shifts every
        /// later id.
        /// </summary>
        CS_GET_ACTIVE_INFO_REQ = 1,
        CS_EXCHANGE_AWARD_REQ,
        CS_UPLOAD_PHONE_REQ,
        CS_GET_ACTIVE_CENTER_REQ,
        CS_GET_NOTICE_REQ,
    }

    public enum EnmActiveType {
        SHARE = 1,
        ACTIVE_TYPE_CASH_BACK,
        ACTIVE_TYPE_SEND_GIFT,
        /// <summary>
        /// An alias of ACTIVE_TYPE_SEND_GIFT (3); counting resumes from it, so
        /// ACTIVE_TYPE_RECYCLE_COLLECT is 4 and EnmActiveTypeChristmas is 13.
        /// </summary>
        EnmActiveInvestment = ACTIVE_TYPE_SEND_GIFT,
        ACTIVE_TYPE_RECYCLE_COLLECT,
        ACTIVE_TYPE_TREASURE,
        ACTIVE_TYPE_DOUBLE,
        ACTIVE_TYPE_PERMENANT,
        EnmActiveTypeRecharge,
        EnmActiveCheckIn,
        EnmActiveRanking,
        EnmActiveCombat,
        EnmActiveCollect,
        EnmActiveTypeChristmas,
    }

    public enum EnmPayType {
        ETDollarPurchase = 1,
    }

    public class GoodsInfo {
        public int goods_type;
        public int goods_id;
        public int goods_num;
    }

    public class ChargingPointInfo {
        public int id;
        public int state;
    }

    public class CSGetActiveCenterRes {
        public class CollectElementInfo {
            public int id;
        }

        public class ActiveInfo {
            public int id;
            public int type;
            public string name;
            public string rule;
            public uint start_timestamp;
            public uint end_timestamp;
            /// <summary>
            /// Lists start empty, so a reply body that leaves one out gives an empty list rather
            /// than null; only an explicit null in the body gives null.
            /// </summary>
            public List<CollectElementInfo> element_info = new List<CollectElementInfo>();
        }

        public List<ActiveInfo> active_info_list = new List<ActiveInfo>();
        public uint timestamp;
    }

    public class CheckinGoodsInfo {
        public int days;
    }

    public class CheckinActiveInfo {
        public int active_id;
        public List<CheckinGoodsInfo> checkin_goods_info_list = new List<CheckinGoodsInfo>();
    }

    public class TimedChallengeRewardInfo {
        public int challenge_id;
        public int challenge_type;
        public string challenge_desc;
        public int number;
        public int goods_type;
        public int goods_id;
        public int goods_num;
    }

    public class TimedChallengeActiveInfo {
        public int active_id;
        public List<TimedChallengeRewardInfo> timed_challenge_reward_list = new List<TimedChallengeRewardInfo>();
    }

    public class CollectActiveInfo {
        public class ExchangeInfo {
            public int id;
            public List<GoodsInfo> cost_element_list = new List<GoodsInfo>();
            public List<GoodsInfo> goods_list = new List<GoodsInfo>();
            public int rest_exchange_num;
            public int total_exchange_num;
        }

        public int active_id;
        public List<ExchangeInfo> exchange_info = new List<ExchangeInfo>();
    }

    public class CSGetActiveInfoReq {
        /// <summary>
        /// HallStart fills this with SorceExchangeMag's current active type cast to int.
        /// </summary>
        public int active_type;
    }

    public class CSGetActiveInfoRes {
        public int active_type;
        public int state;
        /// <summary>
        /// HallStart passes the whole reply to SorceExchangeMag.OnNetInfo when it is not null; each
        /// of these three parts is null when the body omits it.
        /// </summary>
        public CheckinActiveInfo checkin_info;
        public TimedChallengeActiveInfo timed_challenge_info;
        public CollectActiveInfo colle_active_info;
    }

    public class CSExchangeAwardReq {
        public int active_type;
        public int active_id;
        public int reward_id;
        public List<GoodsInfo> owned_goods_list = new List<GoodsInfo>();
    }

    public class CSExchangeAwardRes {
        public int RetCode;
        public int rest_exchange_num;
        public int total_exchange_num;
    }

    public class NoticeInfo {
        public string content;
    }

    public class CSUploadPhoneReq {
        public int active_type;
        public string content;
    }
}

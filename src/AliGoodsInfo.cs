/*
 * Holds one product's data as it passes through search, link conversion and reply building:
 * listing values copied from a search result, prices that may later be adjusted for a better
 * coupon, and the links and Tkl value filled in after conversion. Every field starts as an empty
 * string, 0 or false rather than null, so a fresh object can be tested for emptiness without null
 * checks.
 */
namespace SYDARIX
{
    /// <summary>
    /// 搜索商品信息的实体类
    /// </summary>
   public  class AliGoodsInfo
    {
       private string goodsID = string.Empty;
       public string GoodsID
       {
           get { return goodsID; }
           set { goodsID = value; }
       }
       private string goodsImgUrl = string.Empty;
       public string GoodsImgUrl
       {
           get { return goodsImgUrl; }
           set { goodsImgUrl = value; }
       }
       private string goodsTitle = string.Empty;
       public string GoodsTitle
       {
           get { return goodsTitle; }
           set { goodsTitle = value; }
       }
       /// <summary>
       /// Price before any coupon; LastPrice is derived from it minus QuanPrice by the code that
       /// fills this object and is not kept in sync by these setters.
       /// </summary>
       private double goodsPrice = 0.0;
       public double GoodsPrice
       {
           get { return goodsPrice; }
           set { goodsPrice = value; }
       }
       /// <summary>
       /// Coupon amount; callers read 0 as no coupon, which selects the no-coupon reply and the
       /// extra high-commission lookup during conversion.
       /// </summary>
       private double quanPrice = 0.0;
       public double QuanPrice
       {
           get { return quanPrice; }
           set { quanPrice = value; }
       }
       private double lastPrice = 0.0;
       public double LastPrice
       {
           get { return lastPrice; }
           set { lastPrice = value; }
       }
       /// <summary>
       /// Kept as a string; it is filled by converting the numeric 30-day sales count.
       /// </summary>
       private string sellnum30 = string.Empty;
       public string Sellnum30
       {
           get { return sellnum30; }
           set { sellnum30 = value; }
       }
       /// <summary>
       /// Stays empty until conversion; an empty value after conversion is treated by callers as a
       /// failed conversion.
       /// </summary>
       private string tkl = string.Empty;
       public string Tkl
       {
           get { return tkl; }
           set { tkl = value; }
       }
       private string longLink = string.Empty;
       public string LongLink
       {
           get { return longLink; }
           set { longLink = value; }
       }
       private string shortLink = string.Empty;
       public string ShortLink
       {
           get { return shortLink; }
           set { shortLink = value; }
       }
       private string goodsLink = string.Empty;
       public string GoodsLink
       {
           get { return goodsLink; }
           set { goodsLink = value; }
       }
       private double tkRate = 0;
       public double TkRate
       {
           get { return tkRate; }
           set { tkRate = value; }
       }
       private string nick = string.Empty;
       public string Nick
       {
           get { return nick; }
           set { nick = value; }
       }
       private bool state = false;
       public bool State
       {
           get { return state; }
           set { state = value; }
       }
       /// <summary>
       /// Holds different things at different stages: the raw coupon link from search, then only
       /// its activity id, then the click URL returned by the conversion API.
       /// </summary>
       private string couponLink = string.Empty;
       /// <summary>
       /// 内部搜索券的ID
       /// </summary>
       public string CouponLink
       {
           get { return couponLink; }
           set { couponLink = value; }
       }
       private bool qq = false;

       public bool Qq
       {
           get { return qq; }
           set { qq = value; }
       }
       /// <summary>
       /// A percentage taken off the commission only when Qq is true.
       /// </summary>
       private double tk3rdRate = 0;

       public double Tk3rdRate
       {
           get { return tk3rdRate; }
           set { tk3rdRate = value; }
       }
       private bool ty = false;

       public bool Ty
       {
           get { return ty; }
           set { ty = value; }
       }
       private bool dtk = false;

       public bool Dtk
       {
           get { return dtk; }
           set { dtk = value; }
       }
       /// <summary>
       /// A percentage; a value of 0 after conversion is treated as a failed conversion.
       /// </summary>
       private double maxCommissionRate = 0;

       public double MaxCommissionRate
       {
           get { return maxCommissionRate; }
           set { maxCommissionRate = value; }
       }
       /// <summary>
       /// Set true when the listing's TkMktStatus is positive.
       /// </summary>
       private bool isMarketingPlan = false;

       public bool IsMarketingPlan
       {
           get { return isMarketingPlan; }
           set { isMarketingPlan = value; }
       }


    }
}

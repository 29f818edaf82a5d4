namespace SYDARIX
{
    // placeholder: written in full by the affiliate issue
    public class MyJdCouponGoods
    {
        public void getCouponGoods(string sender, string name, string roomchat, string text, string pid) { }
    }
}

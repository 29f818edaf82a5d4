/*
 * Checks the comma-separated upload line of MyOrder.ToString: ten fields in a fixed order.
 */
using System;
using Xunit;

namespace SYDARIX.Tests
{
    public class MyOrderTests
    {
        [Fact]
        public void UploadLineHasTenFieldsInOrder()
        {
            var order = new MyOrder
            {
                pid = "mm_1_2_3",
                ordertime = new DateTime(2026, 1, 2, 3, 4, 5),
                goods = "好\r\n货,包邮",
                orderid = "1001",
                pay = 12.50m,
                commrate = 20m,
                comm = 0m,
                payStatus = 3,
                earningtime = null,
                suborderid = "1001_2"
            };
            // CR/LF is removed from goods and its comma becomes a full-width one. 12.50m prints as
            // 12.5, and a null earning time leaves an empty field.
            Assert.Equal("mm_1_2_3,2026-01-02 03:04:05,好货，包邮,1001,12.5,20,0,3,,1001_2", order.ToString());
        }
    }
}

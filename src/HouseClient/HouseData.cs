using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace HouseClient
{
    public enum HouseDataType
    {
        Rent,
        Sell,
        RentData = Rent,
        SellData = Sell,
    }

    public enum RentType
    {
        Whole = 1,
        Share,
    }

    public class CustomerData
    {
        public string Customer;
        public string CustomerTel;
        public string CustomerTelImgUrl;
    }

    public class RentData
    {
        public RentType RentType;
        public List<string> HouseHave = new List<string>();
    }

    public class HouseFloor
    {
        /// <summary>The building's total floors.</summary>
        public int FloorNum;
        /// <summary>The floor that the flat is on.</summary>
        public int ProFloor;
    }

    public class HouseImage
    {
        /// <summary>The picture's URL.</summary>
        public string Image;
    }

    /// <summary>
    /// A listing's details. The site parsers derive from it to fill it from a page shown in a
    /// browser.
    /// </summary>
    public class HouseData
    {
        public HouseDataType DataType;
        public string Title;
        public string Wymc;
        public string AreaName;
        public string CommName;
        public string Address;
        public string FitmentType;
        public string HouseOri;
        public int HouseAge;
        public string Content;
        public decimal Price;
        public decimal BuildArea;
        public int Room;
        public int Hall;
        public int Toilet;
        public CustomerData CustomerData = new CustomerData();
        public RentData RentData = new RentData();
        public HouseFloor HouseFloor = new HouseFloor();
        public List<HouseImage> Pictures = new List<HouseImage>();

        public void AddPictureByHouseImage(HouseImage image)
        {
            Pictures.Add(image);
        }

        public virtual void GetSellData(WebBrowser browser)
        {
        }

        public virtual void GetRentData(WebBrowser browser)
        {
        }
    }

    /// <summary>
    /// A listing found on a list page, with the details of its detail page.
    /// </summary>
    public class RemindHouseInfo
    {
        public RemindHouseInfo(SpiderKey key)
        {
            Key = key;
        }

        public SpiderKey Key { get; private set; }

        public string PageURL { get; set; }

        public string Title { get; set; }

        public DateTime PublishTime { get; set; }

        public HouseData Data { get; set; }

        public static void Adapter(HouseData data, ref RemindHouseInfo info)
        {
            info.Data = data;
        }
    }
}

/*
 * Plain record with id, name, description, image, a double Price, flags BS, BV and Discount, and a
 * Goods list; unlike Goods it has no DataContract attributes.
 */
using System.Collections.Generic;

namespace MelraRel.Android.GameFramework.XNA.GameServiceModels
{
    public class Item
    {
        #region Public Properties
        public int Id { get; set; }

        public string Name { get; set; }

        public string Description { get; set; }

        public string Image { get; set; }

        public double Price { get; set; }

        public bool BS { get; set; }

        public bool BV { get; set; }

        public bool Discount { get; set; }

        public List<Goods> GoodsList { get; set; }
        #endregion
    }
}

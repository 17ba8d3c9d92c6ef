// Stand-in for the Act! SDK: products and the products of opportunities (a custom entity of each opportunity).
// Called members only.
using System;
using System.Collections.Generic;
using System.Linq;
using Act.Framework.ComponentModel;
using Act.Framework.CustomEntities;
using Act.Framework.Database;
using Act.Framework.MutableEntities;
using Act.Framework.Opportunities;
using Act.Shared.Collections;

namespace Act.Framework.Opportunities
{
    /// <summary>A product of the product list.</summary>
    public partial class Product : MutableEntity
    {
        internal Product(ActFramework framework, Record record) : base(framework, record) { }

        public string Name { get { return Record.GetString("NAME"); } }
        public string ItemNumber { get { return Record.GetString("ITEMNUMBER"); } }
        public decimal Price { get { return Record.Get("PRICE") == null ? 0m : Convert.ToDecimal(Record.Get("PRICE")); } }
        public decimal Cost { get { return Record.Get("COST") == null ? 0m : Convert.ToDecimal(Record.Get("COST")); } }
        public override string ToString() { return Name; }
    }

    /// <summary>What the plug-ins read of a product on an opportunity.</summary>
    public partial interface IOpportunityProduct
    {
        decimal Total { get; }
    }

    /// <summary>A product on an opportunity (quantity, price, discount).</summary>
    public partial class OpportunityProduct : CustomEntity, IOpportunityProduct
    {
        internal OpportunityProduct(ActFramework framework, Record record) : base(framework, record) { }

        public string Name
        {
            get { return Record.GetString("NAME"); }
            set { Record.Set("NAME", value); }
        }

        public string ItemNumber { get { return Record.GetString("ITEMNUMBER"); } set { Record.Set("ITEMNUMBER", value); } }

        private decimal Number(string column) { object v = Record.Get(column); return v == null ? 0m : Convert.ToDecimal(v); }

        public decimal Quantity { get { return Number("QUANTITY"); } set { Record.Set("QUANTITY", value); Recalculate(); } }
        public decimal Price { get { return Number("PRICE"); } set { Record.Set("PRICE", value); Recalculate(); } }
        public decimal Cost { get { return Number("COST"); } set { Record.Set("COST", value); } }

        /// <summary>The discount in percent; it sets the discounted price and the total.</summary>
        public decimal Discount { get { return Number("DISCOUNT"); } set { Record.Set("DISCOUNT", value); Recalculate(); } }

        /// <summary>The price after the discount.</summary>
        public decimal DiscountPrice { get { return Number("ADJUSTEDPRICE"); } }

        /// <summary>Quantity times the discounted price.</summary>
        public decimal Total { get { return Number("SUBTOTAL"); } }

        private void Recalculate()
        {
            decimal adjusted = Math.Round(Price * (1 - Discount / 100m), 2);
            Record.Set("ADJUSTEDPRICE", adjusted);
            Record.Set("SUBTOTAL", Math.Round(adjusted * Quantity, 2));
        }

        /// <summary>Puts the product on the (first) opportunity of the list.</summary>
        public void SetOpportunities(OpportunityList opportunities)
        {
            Opportunity o = opportunities == null ? null : opportunities.FirstOrDefault();
            Record.Set("OPPORTUNITYID", o == null ? (object)null : o.ID);
        }
    }
}

namespace Act.Framework.Products
{
    /// <summary>A field of the product list.</summary>
    public partial class ProductFieldDescriptor : DBFieldDescriptor
    {
        internal ProductFieldDescriptor(FieldDefinition definition) : base(definition) { }
    }

    /// <summary>The product list and the products of opportunities.</summary>
    public partial class ProductManager : EntityManagerBase<Product, ProductFieldDescriptor>
    {
        internal const string EntityName = "Product";
        private OpportunityProductManager opportunityProducts;

        internal ProductManager(ActFramework framework) : base(framework, EntityName) { }

        internal override Product Wrap(Record record) { return new Product(Framework, record); }

        public OpportunityProductManager OpportunityProductManager
        {
            get { return opportunityProducts ?? (opportunityProducts = new OpportunityProductManager(Framework)); }
        }

        public Product GetProductByName(string name)
        {
            Record r = Records().FirstOrDefault(p => string.Equals(p.GetString("NAME"), name, StringComparison.OrdinalIgnoreCase));
            return r == null ? null : Wrap(r);
        }

        public Product GetProductByItemNumber(string itemNumber)
        {
            Record r = Records().FirstOrDefault(p => string.Equals(p.GetString("ITEMNUMBER"), itemNumber, StringComparison.OrdinalIgnoreCase));
            return r == null ? null : Wrap(r);
        }
    }

    /// <summary>The products of opportunities: records of "OpportunityProduct" whose OPPORTUNITYID names their opportunity.</summary>
    public partial class OpportunityProductManager : CustomEntityManager<OpportunityProduct>
    {
        internal const string EntityName = "OpportunityProduct";

        internal OpportunityProductManager(ActFramework framework) : base(framework, EntityName) { }

        internal override OpportunityProduct Wrap(Record record) { return new OpportunityProduct(Framework, record); }

        internal CustomEntityList<OpportunityProduct> ProductsOf(Opportunity opportunity, SortCriteria[] sort)
        {
            return new CustomEntityList<OpportunityProduct>(Fetch(Records().Where(r => r.GetGuid("OPPORTUNITYID") == opportunity.ID), sort));
        }
    }
}

namespace Act.Framework
{
    public partial class ActFramework
    {
        private Products.ProductManager products;
        public Products.ProductManager Products { get { return products ?? (products = new Products.ProductManager(this)); } }
    }
}

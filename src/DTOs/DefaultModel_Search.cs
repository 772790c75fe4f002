/*
 * Declares two serializable data-transfer classes built only from public auto-properties, with no
 * logic and no calls between them. Each trailing comment gives the SQL column type that the C#
 * type follows: INT becomes Int32, SMALLINT becomes Int16, DECIMAL becomes Decimal, DATETIME
 * becomes DateTime, and text becomes String. The second class holds every property of the first
 * plus six more: two outlay years and a plan code and app code for each of the Out_ and In_
 * groups.
 */
using System;
 

namespace UI.TrlBudgetTransfer.Web.DTOs
{
    /// <summary>
    /// The Serializable attribute lets serializers that check for it include this type; they then
    /// write out the backing fields of all the properties below.
    /// </summary>
    [Serializable]
    public class DefaultModel_Search
    {

        /// <summary>
        /// Nullable value types such as Int32? start as null, so an unset field can be told apart
        /// from a real zero.
        /// </summary>
        public Int32? AacmNo { get; set; } // INT
        public Int16? AacmNo1 { get; set; } // SMALLINT
        public Int16? AacmNo2 { get; set; } // SMALLINT
        public Int32? AacmNoPrv { get; set; } // INT
        public Int16? AacmYear { get; set; } // SMALLINT
        public Int16? AacvNo { get; set; } // SMALLINT
        public Int16? AacvNo1 { get; set; } // SMALLINT
        public Int16? AacvNo2 { get; set; } // SMALLINT
        public Int32? AbgmNo { get; set; } // INT
        public String AbgtSourceCode { get; set; } // NVARCHAR (30)
        public String AbgsBidFlag { get; set; } // NVARCHAR (1)
        public DateTime? AbgsDate { get; set; } // DATETIME
        public DateTime? AbgsEditDtime { get; set; } // DATETIME
        public String AbgsEditName { get; set; } // NVARCHAR (60)
        public String AbgsKind { get; set; } // NVARCHAR (1)
        public String AbgsMarkUnitNo { get; set; } // NVARCHAR (7)
        public String AbgsMarkUnitSubNo { get; set; } // NVARCHAR (2)
        public String AbgsMarkUserNo { get; set; } // NVARCHAR (6)
        public String AbgsMemo { get; set; } // NVARCHAR (255)
        /// <summary>
        /// AbgsNo is not nullable, unlike most numeric fields here, so it starts as 0 and can never
        /// hold null.
        /// </summary>
        public Int32 AbgsNo { get; set; } // INT
        public Int16? AbgsOutlayYear { get; set; } // SMALLINT
        public String AbgsRateFlag { get; set; } // CHAR (1)
        public String AbgsSubKind { get; set; } // NVARCHAR (2)
        public String AbgsTeaCode { get; set; } // NVARCHAR (30)
        public Decimal? AbgsTotal { get; set; } // DECIMAL (20, 5)
        public String AbgsValKind { get; set; } // NVARCHAR (1)
        /// <summary>
        /// AbgsYear is not nullable either and starts as 0 until it is assigned.
        /// </summary>
        public Int16 AbgsYear { get; set; } // SMALLINT
        /// <summary>
        /// The Out_ and In_ groups have the same shape, a plan name, an app name and a money
        /// amount, so code that fills one side can fill the other the same way.
        /// </summary>
        public String Out_plnTrlPlanName { get; set; } // NVARCHAR (150)
        public String Out_plnTrlAppName { get; set; } // NVARCHAR (150)
        public Decimal? Out_bgtMoney { get; set; } // DECIMAL (38, 2)
        public String In_plnTrlPlanName { get; set; } // NVARCHAR (150)
        public String In_plnTrlAppName { get; set; } // NVARCHAR (150)
        public Decimal? In_bgtMoney { get; set; } // DECIMAL (38, 2)

        /// <summary>
        /// Memo allows up to 300 characters in its column, longer than the 255 allowed for
        /// AbgsMemo.
        /// </summary>
        public String Memo { get; set; } // NVARCHAR (300)

        /// <summary>
        /// The empty public parameterless constructor lets serializers and binders create an
        /// instance before they set its properties.
        /// </summary>
        public DefaultModel_Search()
        {
        }
    }

    /// <summary>
    /// Holds every property of DefaultModel_Search and adds the outlay years and the plan and app
    /// codes for both groups.
    /// </summary>
    [Serializable]
    public class bgtBudgetSet_M
    {

        public Int32? AacmNo { get; set; } // INT
        public Int16? AacmNo1 { get; set; } // SMALLINT
        public Int16? AacmNo2 { get; set; } // SMALLINT
        public Int32? AacmNoPrv { get; set; } // INT
        public Int16? AacmYear { get; set; } // SMALLINT
        public Int16? AacvNo { get; set; } // SMALLINT
        public Int16? AacvNo1 { get; set; } // SMALLINT
        public Int16? AacvNo2 { get; set; } // SMALLINT
        public Int32? AbgmNo { get; set; } // INT
        public String AbgtSourceCode { get; set; } // NVARCHAR (30)
        public String AbgsBidFlag { get; set; } // NVARCHAR (1)
        public DateTime? AbgsDate { get; set; } // DATETIME
        public DateTime? AbgsEditDtime { get; set; } // DATETIME
        public String AbgsEditName { get; set; } // NVARCHAR (60)
        public String AbgsKind { get; set; } // NVARCHAR (1)
        public String AbgsMarkUnitNo { get; set; } // NVARCHAR (7)
        public String AbgsMarkUnitSubNo { get; set; } // NVARCHAR (2)
        public String AbgsMarkUserNo { get; set; } // NVARCHAR (6)
        public String AbgsMemo { get; set; } // NVARCHAR (255)
        public Int32 AbgsNo { get; set; } // INT
        public Int16? AbgsOutlayYear { get; set; } // SMALLINT
        public String AbgsRateFlag { get; set; } // CHAR (1)
        public String AbgsSubKind { get; set; } // NVARCHAR (2)
        public String AbgsTeaCode { get; set; } // NVARCHAR (30)
        public Decimal? AbgsTotal { get; set; } // DECIMAL (20, 5)
        public String AbgsValKind { get; set; } // NVARCHAR (1)
        public Int16 AbgsYear { get; set; } // SMALLINT


        /// <summary>
        /// Both outlay years are non-nullable Int32, so an unset year reads as 0.
        /// </summary>
        public Int32 Out_bgtOutlayYear { get; set; } // INT
        public Int32 In_bgtOutlayYear { get; set; } // INT

        /// <summary>
        /// Each code is stored next to its name, so a record can hold a plan or app code as well as
        /// its display name.
        /// </summary>
        public String Out_plnTrlPlanCode { get; set; } // NVARCHAR (100)
        public String Out_plnTrlPlanName { get; set; } // NVARCHAR (150)
        public String Out_plnTrlAppName { get; set; } // NVARCHAR (150)
        public String Out_plnTrlAppCode { get; set; } // NVARCHAR (100)
        public Decimal? Out_bgtMoney { get; set; } // DECIMAL (38, 2)
 
        
        public String In_plnTrlPlanCode { get; set; } // NVARCHAR (100)
        public String In_plnTrlPlanName { get; set; } // NVARCHAR (150)
        public String In_plnTrlAppName { get; set; } // NVARCHAR (150)
        public String In_plnTrlAppCode { get; set; } // NVARCHAR (100)
        public Decimal? In_bgtMoney { get; set; } // DECIMAL (38, 2)

        
        public String Memo { get; set; } // NVARCHAR (300)

     
        #region  建構子。
         
        /// <summary>
        /// The empty constructor leaves every string and nullable field null and every non-nullable
        /// number at 0.
        /// </summary>
        public bgtBudgetSet_M()
        {
 
        }
        #endregion
    }
}

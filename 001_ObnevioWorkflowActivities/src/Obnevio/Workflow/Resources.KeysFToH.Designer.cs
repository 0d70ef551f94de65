namespace Obnevio.Workflow {
    internal partial class Resources {
        
        internal static string Function_Days360_Name {
            get {
                return ResourceManager.GetString("Function_Days360_Name", resourceCulture);
            }
        }
        
        internal static string Function_Div_Description {
            get {
                return ResourceManager.GetString("Function_Div_Description", resourceCulture);
            }
        }
        
        internal static string Function_Div_Name {
            get {
                return ResourceManager.GetString("Function_Div_Name", resourceCulture);
            }
        }
        
        internal static string Function_Dollar_Description {
            get {
                return ResourceManager.GetString("Function_Dollar_Description", resourceCulture);
            }
        }
        
        internal static string Function_Dollar_Name {
            get {
                return ResourceManager.GetString("Function_Dollar_Name", resourceCulture);
            }
        }
        
        internal static string Function_EDate_Description {
            get {
                return ResourceManager.GetString("Function_EDate_Description", resourceCulture);
            }
        }
        
        internal static string Function_EDate_Name {
            get {
                return ResourceManager.GetString("Function_EDate_Name", resourceCulture);
            }
        }
        
        internal static string Function_EoMonth_Description {
            get {
                return ResourceManager.GetString("Function_EoMonth_Description", resourceCulture);
            }
        }
        
        internal static string Function_EoMonth_Name {
            get {
                return ResourceManager.GetString("Function_EoMonth_Name", resourceCulture);
            }
        }
        
        internal static string Function_Epoch_Description {
            get {
                return ResourceManager.GetString("Function_Epoch_Description", resourceCulture);
            }
        }
        
        internal static string Function_Epoch_Name {
            get {
                return ResourceManager.GetString("Function_Epoch_Name", resourceCulture);
            }
        }
        
        internal static string Function_Eq_Description {
            get {
                return ResourceManager.GetString("Function_Eq_Description", resourceCulture);
            }
        }
        
        internal static string Function_Eq_Name {
            get {
                return ResourceManager.GetString("Function_Eq_Name", resourceCulture);
            }
        }
        
        internal static string Function_Even_Description {
            get {
                return ResourceManager.GetString("Function_Even_Description", resourceCulture);
            }
        }
        
        internal static string Function_Even_Name {
            get {
                return ResourceManager.GetString("Function_Even_Name", resourceCulture);
            }
        }
        
        internal static string Function_Exact_Description {
            get {
                return ResourceManager.GetString("Function_Exact_Description", resourceCulture);
            }
        }
        
        internal static string Function_Exact_Name {
            get {
                return ResourceManager.GetString("Function_Exact_Name", resourceCulture);
            }
        }
        
        internal static string Function_Exp_Description {
            get {
                return ResourceManager.GetString("Function_Exp_Description", resourceCulture);
            }
        }
        
        internal static string Function_Exp_Name {
            get {
                return ResourceManager.GetString("Function_Exp_Name", resourceCulture);
            }
        }
        
        internal static string Function_Find_Description {
            get {
                return ResourceManager.GetString("Function_Find_Description", resourceCulture);
            }
        }
        
        internal static string Function_Find_Name {
            get {
                return ResourceManager.GetString("Function_Find_Name", resourceCulture);
            }
        }
        
        internal static string Function_Fixed_Description {
            get {
                return ResourceManager.GetString("Function_Fixed_Description", resourceCulture);
            }
        }
        
        internal static string Function_Fixed_Name {
            get {
                return ResourceManager.GetString("Function_Fixed_Name", resourceCulture);
            }
        }
        
        internal static string Function_Floor_Description {
            get {
                return ResourceManager.GetString("Function_Floor_Description", resourceCulture);
            }
        }
        
        internal static string Function_Floor_Name {
            get {
                return ResourceManager.GetString("Function_Floor_Name", resourceCulture);
            }
        }
        
        internal static string Function_Gt_Description {
            get {
                return ResourceManager.GetString("Function_Gt_Description", resourceCulture);
            }
        }
        
        internal static string Function_Gt_Name {
            get {
                return ResourceManager.GetString("Function_Gt_Name", resourceCulture);
            }
        }
        
        internal static string Function_Gte_Description {
            get {
                return ResourceManager.GetString("Function_Gte_Description", resourceCulture);
            }
        }
        
        internal static string Function_Gte_Name {
            get {
                return ResourceManager.GetString("Function_Gte_Name", resourceCulture);
            }
        }
        
        internal static string Function_Hour_Description {
            get {
                return ResourceManager.GetString("Function_Hour_Description", resourceCulture);
            }
        }
        
        internal static string Function_Hour_Name {
            get {
                return ResourceManager.GetString("Function_Hour_Name", resourceCulture);
            }
        }
        
        internal static string Function_IDiv_Description {
            get {
                return ResourceManager.GetString("Function_IDiv_Description", resourceCulture);
            }
        }
        
        internal static string Function_IDiv_Name {
            get {
                return ResourceManager.GetString("Function_IDiv_Name", resourceCulture);
            }
        }
        
        internal static string Function_If_Description {
            get {
                return ResourceManager.GetString("Function_If_Description", resourceCulture);
            }
        }
        
        internal static string Function_If_Name {
            get {
                return ResourceManager.GetString("Function_If_Name", resourceCulture);
            }
        }
        
        internal static string Function_IsBlank_Description {
            get {
                return ResourceManager.GetString("Function_IsBlank_Description", resourceCulture);
            }
        }
        
        internal static string Function_IsBlank_Name {
            get {
                return ResourceManager.GetString("Function_IsBlank_Name", resourceCulture);
            }
        }
        
        internal static string Function_IsEmail_Description {
            get {
                return ResourceManager.GetString("Function_IsEmail_Description", resourceCulture);
            }
        }
        
        internal static string Function_IsEmail_Name {
            get {
                return ResourceManager.GetString("Function_IsEmail_Name", resourceCulture);
            }
        }
        
        internal static string Function_IsError_Description {
            get {
                return ResourceManager.GetString("Function_IsError_Description", resourceCulture);
            }
        }
        
        internal static string Function_IsError_Name {
            get {
                return ResourceManager.GetString("Function_IsError_Name", resourceCulture);
            }
        }
        
        internal static string Function_IsEven_Description {
            get {
                return ResourceManager.GetString("Function_IsEven_Description", resourceCulture);
            }
        }
        
        internal static string Function_IsEven_Name {
            get {
                return ResourceManager.GetString("Function_IsEven_Name", resourceCulture);
            }
        }
        
        internal static string Function_IsNonText_Description {
            get {
                return ResourceManager.GetString("Function_IsNonText_Description", resourceCulture);
            }
        }
        
        internal static string Function_IsNonText_Name {
            get {
                return ResourceManager.GetString("Function_IsNonText_Name", resourceCulture);
            }
        }
        
        internal static string Function_IsNumber_Description {
            get {
                return ResourceManager.GetString("Function_IsNumber_Description", resourceCulture);
            }
        }
        
        internal static string Function_IsNumber_Name {
            get {
                return ResourceManager.GetString("Function_IsNumber_Name", resourceCulture);
            }
        }
        
        internal static string Function_IsOdd_Description {
            get {
                return ResourceManager.GetString("Function_IsOdd_Description", resourceCulture);
            }
        }
        
        internal static string Function_IsOdd_Name {
            get {
                return ResourceManager.GetString("Function_IsOdd_Name", resourceCulture);
            }
        }
        
        internal static string Function_Join_Description {
            get {
                return ResourceManager.GetString("Function_Join_Description", resourceCulture);
            }
        }
        
        internal static string Function_Join_Name {
            get {
                return ResourceManager.GetString("Function_Join_Name", resourceCulture);
            }
        }
        
        internal static string Function_Large_Description {
            get {
                return ResourceManager.GetString("Function_Large_Description", resourceCulture);
            }
        }
        
        internal static string Function_Large_Name {
            get {
                return ResourceManager.GetString("Function_Large_Name", resourceCulture);
            }
        }
        
        internal static string Function_Left_Description {
            get {
                return ResourceManager.GetString("Function_Left_Description", resourceCulture);
            }
        }
        
        internal static string Function_Left_Name {
            get {
                return ResourceManager.GetString("Function_Left_Name", resourceCulture);
            }
        }
        
        internal static string Function_Len_Description {
            get {
                return ResourceManager.GetString("Function_Len_Description", resourceCulture);
            }
        }
        
        internal static string Function_Len_Name {
            get {
                return ResourceManager.GetString("Function_Len_Name", resourceCulture);
            }
        }
        
        internal static string Function_Ln_Description {
            get {
                return ResourceManager.GetString("Function_Ln_Description", resourceCulture);
            }
        }
        
        internal static string Function_Ln_Name {
            get {
                return ResourceManager.GetString("Function_Ln_Name", resourceCulture);
            }
        }
        
        internal static string Function_Log_Description {
            get {
                return ResourceManager.GetString("Function_Log_Description", resourceCulture);
            }
        }
        
        internal static string Function_Log_Name {
            get {
                return ResourceManager.GetString("Function_Log_Name", resourceCulture);
            }
        }
        
        internal static string Function_Log10_Description {
            get {
                return ResourceManager.GetString("Function_Log10_Description", resourceCulture);
            }
        }
        
        internal static string Function_Log10_Name {
            get {
                return ResourceManager.GetString("Function_Log10_Name", resourceCulture);
            }
        }
        
        internal static string Function_Lower_Description {
            get {
                return ResourceManager.GetString("Function_Lower_Description", resourceCulture);
            }
        }
        
        internal static string Function_Lower_Name {
            get {
                return ResourceManager.GetString("Function_Lower_Name", resourceCulture);
            }
        }
        
        internal static string Function_Lt_Description {
            get {
                return ResourceManager.GetString("Function_Lt_Description", resourceCulture);
            }
        }
        
        internal static string Function_Lt_Name {
            get {
                return ResourceManager.GetString("Function_Lt_Name", resourceCulture);
            }
        }
        
        internal static string Function_Lte_Description {
            get {
                return ResourceManager.GetString("Function_Lte_Description", resourceCulture);
            }
        }
        
        internal static string Function_Lte_Name {
            get {
                return ResourceManager.GetString("Function_Lte_Name", resourceCulture);
            }
        }
        
        internal static string Function_Math_Category {
            get {
                return ResourceManager.GetString("Function_Math_Category", resourceCulture);
            }
        }
        
        internal static string Function_Max_Description {
            get {
                return ResourceManager.GetString("Function_Max_Description", resourceCulture);
            }
        }
        
        internal static string Function_Max_Name {
            get {
                return ResourceManager.GetString("Function_Max_Name", resourceCulture);
            }
        }
        
        internal static string Function_MaxA_Description {
            get {
                return ResourceManager.GetString("Function_MaxA_Description", resourceCulture);
            }
        }
        
        internal static string Function_MaxA_Name {
            get {
                return ResourceManager.GetString("Function_MaxA_Name", resourceCulture);
            }
        }
        
        internal static string Function_Median_Description {
            get {
                return ResourceManager.GetString("Function_Median_Description", resourceCulture);
            }
        }
        
        internal static string Function_Median_Name {
            get {
                return ResourceManager.GetString("Function_Median_Name", resourceCulture);
            }
        }
        
        internal static string Function_Mid_Description {
            get {
                return ResourceManager.GetString("Function_Mid_Description", resourceCulture);
            }
        }
        
        internal static string Function_Mid_Name {
            get {
                return ResourceManager.GetString("Function_Mid_Name", resourceCulture);
            }
        }
        
        internal static string Function_Min_Description {
            get {
                return ResourceManager.GetString("Function_Min_Description", resourceCulture);
            }
        }
        
        internal static string Function_Min_Name {
            get {
                return ResourceManager.GetString("Function_Min_Name", resourceCulture);
            }
        }
        
        internal static string Function_MinA_Description {
            get {
                return ResourceManager.GetString("Function_MinA_Description", resourceCulture);
            }
        }
        
        internal static string Function_MinA_Name {
            get {
                return ResourceManager.GetString("Function_MinA_Name", resourceCulture);
            }
        }
        
        internal static string Function_Minus_Description {
            get {
                return ResourceManager.GetString("Function_Minus_Description", resourceCulture);
            }
        }
        
        internal static string Function_Minus_Name {
            get {
                return ResourceManager.GetString("Function_Minus_Name", resourceCulture);
            }
        }
        
        internal static string Function_Minute_Description {
            get {
                return ResourceManager.GetString("Function_Minute_Description", resourceCulture);
            }
        }
        
        internal static string Function_Minute_Name {
            get {
                return ResourceManager.GetString("Function_Minute_Name", resourceCulture);
            }
        }
        
        internal static string Function_Mod_Description {
            get {
                return ResourceManager.GetString("Function_Mod_Description", resourceCulture);
            }
        }
        
        internal static string Function_Mod_Name {
            get {
                return ResourceManager.GetString("Function_Mod_Name", resourceCulture);
            }
        }
        
        internal static string Function_Mode_Description {
            get {
                return ResourceManager.GetString("Function_Mode_Description", resourceCulture);
            }
        }
        
        internal static string Function_Mode_Name {
            get {
                return ResourceManager.GetString("Function_Mode_Name", resourceCulture);
            }
        }
        
        internal static string Function_Month_Description {
            get {
                return ResourceManager.GetString("Function_Month_Description", resourceCulture);
            }
        }
        
        internal static string Function_Month_Name {
            get {
                return ResourceManager.GetString("Function_Month_Name", resourceCulture);
            }
        }
        
        internal static string Function_MRound_Description {
            get {
                return ResourceManager.GetString("Function_MRound_Description", resourceCulture);
            }
        }
        
        internal static string Function_MRound_Name {
            get {
                return ResourceManager.GetString("Function_MRound_Name", resourceCulture);
            }
        }
        
        internal static string Function_Mult_Description {
            get {
                return ResourceManager.GetString("Function_Mult_Description", resourceCulture);
            }
        }
        
        internal static string Function_Mult_Name {
            get {
                return ResourceManager.GetString("Function_Mult_Name", resourceCulture);
            }
        }
        
        internal static string Function_Neq_Description {
            get {
                return ResourceManager.GetString("Function_Neq_Description", resourceCulture);
            }
        }
        
        internal static string Function_Neq_Name {
            get {
                return ResourceManager.GetString("Function_Neq_Name", resourceCulture);
            }
        }
        
        internal static string Function_NetWorkDays_Description {
            get {
                return ResourceManager.GetString("Function_NetWorkDays_Description", resourceCulture);
            }
        }
        
        internal static string Function_NetWorkDays_Name {
            get {
                return ResourceManager.GetString("Function_NetWorkDays_Name", resourceCulture);
            }
        }
        
        internal static string Function_Not_Description {
            get {
                return ResourceManager.GetString("Function_Not_Description", resourceCulture);
            }
        }
        
        internal static string Function_Not_Name {
            get {
                return ResourceManager.GetString("Function_Not_Name", resourceCulture);
            }
        }
        
        internal static string Function_Now_Description {
            get {
                return ResourceManager.GetString("Function_Now_Description", resourceCulture);
            }
        }
        
        internal static string Function_Now_Name {
            get {
                return ResourceManager.GetString("Function_Now_Name", resourceCulture);
            }
        }
        
        internal static string Function_NumberValue_Description {
            get {
                return ResourceManager.GetString("Function_NumberValue_Description", resourceCulture);
            }
        }
        
        internal static string Function_NumberValue_Name {
            get {
                return ResourceManager.GetString("Function_NumberValue_Name", resourceCulture);
            }
        }
        
        internal static string Function_Odd_Description {
            get {
                return ResourceManager.GetString("Function_Odd_Description", resourceCulture);
            }
        }
        
        internal static string Function_Odd_Name {
            get {
                return ResourceManager.GetString("Function_Odd_Name", resourceCulture);
            }
        }
        
        internal static string Function_Or_Description {
            get {
                return ResourceManager.GetString("Function_Or_Description", resourceCulture);
            }
        }
        
        internal static string Function_Or_Name {
            get {
                return ResourceManager.GetString("Function_Or_Name", resourceCulture);
            }
        }
        
        internal static string Function_Pi_Description {
            get {
                return ResourceManager.GetString("Function_Pi_Description", resourceCulture);
            }
        }
        
        internal static string Function_Pi_Name {
            get {
                return ResourceManager.GetString("Function_Pi_Name", resourceCulture);
            }
        }
        
        internal static string Function_Power_Description {
            get {
                return ResourceManager.GetString("Function_Power_Description", resourceCulture);
            }
        }
        
        internal static string Function_Power_Name {
            get {
                return ResourceManager.GetString("Function_Power_Name", resourceCulture);
            }
        }
        
        internal static string Function_Product_Description {
            get {
                return ResourceManager.GetString("Function_Product_Description", resourceCulture);
            }
        }
        
        internal static string Function_Product_Name {
            get {
                return ResourceManager.GetString("Function_Product_Name", resourceCulture);
            }
        }
        
        internal static string Function_Proper_Description {
            get {
                return ResourceManager.GetString("Function_Proper_Description", resourceCulture);
            }
        }
        
        internal static string Function_Proper_Name {
            get {
                return ResourceManager.GetString("Function_Proper_Name", resourceCulture);
            }
        }
        
        internal static string Function_Quotient_Description {
            get {
                return ResourceManager.GetString("Function_Quotient_Description", resourceCulture);
            }
        }
        
        internal static string Function_Quotient_Name {
            get {
                return ResourceManager.GetString("Function_Quotient_Name", resourceCulture);
            }
        }
        
        internal static string Function_Replace_Description {
            get {
                return ResourceManager.GetString("Function_Replace_Description", resourceCulture);
            }
        }
        
        internal static string Function_Replace_Name {
            get {
                return ResourceManager.GetString("Function_Replace_Name", resourceCulture);
            }
        }
        
        internal static string Function_Rept_Description {
            get {
                return ResourceManager.GetString("Function_Rept_Description", resourceCulture);
            }
        }
        
        internal static string Function_Rept_Name {
            get {
                return ResourceManager.GetString("Function_Rept_Name", resourceCulture);
            }
        }
        
        internal static string Function_Right_Description {
            get {
                return ResourceManager.GetString("Function_Right_Description", resourceCulture);
            }
        }
        
        internal static string Function_Right_Name {
            get {
                return ResourceManager.GetString("Function_Right_Name", resourceCulture);
            }
        }
        
        internal static string Function_Roman_Description {
            get {
                return ResourceManager.GetString("Function_Roman_Description", resourceCulture);
            }
        }
        
        internal static string Function_Roman_Name {
            get {
                return ResourceManager.GetString("Function_Roman_Name", resourceCulture);
            }
        }
        
        internal static string Function_Round_Description {
            get {
                return ResourceManager.GetString("Function_Round_Description", resourceCulture);
            }
        }
        
        internal static string Function_Round_Name {
            get {
                return ResourceManager.GetString("Function_Round_Name", resourceCulture);
            }
        }
        
        internal static string Function_RoundDown_Description {
            get {
                return ResourceManager.GetString("Function_RoundDown_Description", resourceCulture);
            }
        }
        
        internal static string Function_RoundDown_Name {
            get {
                return ResourceManager.GetString("Function_RoundDown_Name", resourceCulture);
            }
        }
        
        internal static string Function_RoundUp_Description {
            get {
                return ResourceManager.GetString("Function_RoundUp_Description", resourceCulture);
            }
        }
        
        internal static string Function_RoundUp_Name {
            get {
                return ResourceManager.GetString("Function_RoundUp_Name", resourceCulture);
            }
        }
        
        internal static string Function_Search_Description {
            get {
                return ResourceManager.GetString("Function_Search_Description", resourceCulture);
            }
        }
        
        internal static string Function_Search_Name {
            get {
                return ResourceManager.GetString("Function_Search_Name", resourceCulture);
            }
        }
        
        internal static string Function_Second_Description {
            get {
                return ResourceManager.GetString("Function_Second_Description", resourceCulture);
            }
        }
        
        internal static string Function_Second_Name {
            get {
                return ResourceManager.GetString("Function_Second_Name", resourceCulture);
            }
        }
        
        internal static string Function_Sign_Description {
            get {
                return ResourceManager.GetString("Function_Sign_Description", resourceCulture);
            }
        }
        
        internal static string Function_Sign_Name {
            get {
                return ResourceManager.GetString("Function_Sign_Name", resourceCulture);
            }
        }
        
        internal static string Function_Split_Description {
            get {
                return ResourceManager.GetString("Function_Split_Description", resourceCulture);
            }
        }
        
        internal static string Function_Split_Name {
            get {
                return ResourceManager.GetString("Function_Split_Name", resourceCulture);
            }
        }
        
        internal static string Function_Sqrt_Description {
            get {
                return ResourceManager.GetString("Function_Sqrt_Description", resourceCulture);
            }
        }
        
        internal static string Function_Sqrt_Name {
            get {
                return ResourceManager.GetString("Function_Sqrt_Name", resourceCulture);
            }
        }
        
        internal static string Function_String_Category {
            get {
                return ResourceManager.GetString("Function_String_Category", resourceCulture);
            }
        }
        
        internal static string Function_Sub_Description {
            get {
                return ResourceManager.GetString("Function_Sub_Description", resourceCulture);
            }
        }
        
        internal static string Function_Sub_Name {
            get {
                return ResourceManager.GetString("Function_Sub_Name", resourceCulture);
            }
        }
        
        internal static string Function_Substitute_Description {
            get {
                return ResourceManager.GetString("Function_Substitute_Description", resourceCulture);
            }
        }
        
        internal static string Function_Substitute_Name {
            get {
                return ResourceManager.GetString("Function_Substitute_Name", resourceCulture);
            }
        }
        
        internal static string Function_Sum_Description {
            get {
                return ResourceManager.GetString("Function_Sum_Description", resourceCulture);
            }
        }
        
        internal static string Function_Sum_Name {
            get {
                return ResourceManager.GetString("Function_Sum_Name", resourceCulture);
            }
        }
        
        internal static string Function_SumIf_Description {
            get {
                return ResourceManager.GetString("Function_SumIf_Description", resourceCulture);
            }
        }
        
        internal static string Function_SumIf_Name {
            get {
                return ResourceManager.GetString("Function_SumIf_Name", resourceCulture);
            }
        }
        
        internal static string Function_Text_Description {
            get {
                return ResourceManager.GetString("Function_Text_Description", resourceCulture);
            }
        }
        
        internal static string Function_Text_Name {
            get {
                return ResourceManager.GetString("Function_Text_Name", resourceCulture);
            }
        }
        
        internal static string Function_Time_Description {
            get {
                return ResourceManager.GetString("Function_Time_Description", resourceCulture);
            }
        }
        
        internal static string Function_Time_Name {
            get {
                return ResourceManager.GetString("Function_Time_Name", resourceCulture);
            }
        }
        
        internal static string Function_TimeValue_Description {
            get {
                return ResourceManager.GetString("Function_TimeValue_Description", resourceCulture);
            }
        }
        
        internal static string Function_TimeValue_Name {
            get {
                return ResourceManager.GetString("Function_TimeValue_Name", resourceCulture);
            }
        }
        
        internal static string Function_Today_Description {
            get {
                return ResourceManager.GetString("Function_Today_Description", resourceCulture);
            }
        }
        
        internal static string Function_Today_Name {
            get {
                return ResourceManager.GetString("Function_Today_Name", resourceCulture);
            }
        }
        
        internal static string Function_Trim_Description {
            get {
                return ResourceManager.GetString("Function_Trim_Description", resourceCulture);
            }
        }
        
        internal static string Function_Trim_Name {
            get {
                return ResourceManager.GetString("Function_Trim_Name", resourceCulture);
            }
        }
        
        internal static string Function_Trunc_Description {
            get {
                return ResourceManager.GetString("Function_Trunc_Description", resourceCulture);
            }
        }
        
        internal static string Function_Trunc_Name {
            get {
                return ResourceManager.GetString("Function_Trunc_Name", resourceCulture);
            }
        }
        
        internal static string Function_Upper_Description {
            get {
                return ResourceManager.GetString("Function_Upper_Description", resourceCulture);
            }
        }
        
        internal static string Function_Upper_Name {
            get {
                return ResourceManager.GetString("Function_Upper_Name", resourceCulture);
            }
        }
        
        internal static string Function_Value_Description {
            get {
                return ResourceManager.GetString("Function_Value_Description", resourceCulture);
            }
        }
        
        internal static string Function_Value_Name {
            get {
                return ResourceManager.GetString("Function_Value_Name", resourceCulture);
            }
        }
        
        internal static string Function_WeekNum_Description {
            get {
                return ResourceManager.GetString("Function_WeekNum_Description", resourceCulture);
            }
        }
        
        internal static string Function_WeekNum_Name {
            get {
                return ResourceManager.GetString("Function_WeekNum_Name", resourceCulture);
            }
        }
        
        internal static string Function_WorkDay_Description {
            get {
                return ResourceManager.GetString("Function_WorkDay_Description", resourceCulture);
            }
        }
        
        internal static string Function_WorkDay_Name {
            get {
                return ResourceManager.GetString("Function_WorkDay_Name", resourceCulture);
            }
        }
        
        internal static string Function_Year_Description {
            get {
                return ResourceManager.GetString("Function_Year_Description", resourceCulture);
            }
        }
        
        internal static string Function_Year_Name {
            get {
                return ResourceManager.GetString("Function_Year_Name", resourceCulture);
            }
        }
        
        internal static string Function_YearFrac_Description {
            get {
                return ResourceManager.GetString("Function_YearFrac_Description", resourceCulture);
            }
        }
        
        internal static string Function_YearFrac_Name {
            get {
                return ResourceManager.GetString("Function_YearFrac_Name", resourceCulture);
            }
        }
        
        internal static string GenerateEmailError {
            get {
                return ResourceManager.GetString("GenerateEmailError", resourceCulture);
            }
        }
        
        internal static System.Drawing.Icon Generic_Document {
            get {
                object obj = ResourceManager.GetObject("Generic_Document", resourceCulture);
                return ((System.Drawing.Icon)(obj));
            }
        }
        
        internal static string GeolocationActivity_Desc {
            get {
                return ResourceManager.GetString("GeolocationActivity_Desc", resourceCulture);
            }
        }
        
        internal static string GeolocationActivity_EntryInformation_Name {
            get {
                return ResourceManager.GetString("GeolocationActivity_EntryInformation_Name", resourceCulture);
            }
        }
        
        internal static string GeolocationActivity_Name {
            get {
                return ResourceManager.GetString("GeolocationActivity_Name", resourceCulture);
            }
        }
        
        internal static string GeolocationActivity_SetGeography_Name {
            get {
                return ResourceManager.GetString("GeolocationActivity_SetGeography_Name", resourceCulture);
            }
        }
        
        internal static System.Drawing.Icon GeolocationActivityIcon {
            get {
                object obj = ResourceManager.GetObject("GeolocationActivityIcon", resourceCulture);
                return ((System.Drawing.Icon)(obj));
            }
        }
        
        internal static string GeolocationAdvancedProperties_Inst {
            get {
                return ResourceManager.GetString("GeolocationAdvancedProperties_Inst", resourceCulture);
            }
        }
        
        internal static string GeolocationAdvancedProperties_Name {
            get {
                return ResourceManager.GetString("GeolocationAdvancedProperties_Name", resourceCulture);
            }
        }
        
        internal static string GeolocationExceptionArgumentLatitude {
            get {
                return ResourceManager.GetString("GeolocationExceptionArgumentLatitude", resourceCulture);
            }
        }
        
        internal static string GeolocationExceptionArgumentLongitude {
            get {
                return ResourceManager.GetString("GeolocationExceptionArgumentLongitude", resourceCulture);
            }
        }
        
        internal static string GeolocationIgnoreEmptyInputToolTip {
            get {
                return ResourceManager.GetString("GeolocationIgnoreEmptyInputToolTip", resourceCulture);
            }
        }
        
        internal static string GeolocationInputModeCustom {
            get {
                return ResourceManager.GetString("GeolocationInputModeCustom", resourceCulture);
            }
        }
        
        internal static string GeolocationInputModePoint {
            get {
                return ResourceManager.GetString("GeolocationInputModePoint", resourceCulture);
            }
        }
        
        internal static string GeolocationUxAssign {
            get {
                return ResourceManager.GetString("GeolocationUxAssign", resourceCulture);
            }
        }
        
        internal static string GeolocationUxClear {
            get {
                return ResourceManager.GetString("GeolocationUxClear", resourceCulture);
            }
        }
        
        internal static string GeolocationUxDescription {
            get {
                return ResourceManager.GetString("GeolocationUxDescription", resourceCulture);
            }
        }
        
        internal static string GeolocationUxInputModeSelectorCustom {
            get {
                return ResourceManager.GetString("GeolocationUxInputModeSelectorCustom", resourceCulture);
            }
        }
        
        internal static string GeolocationUxInputModeSelectorPoint {
            get {
                return ResourceManager.GetString("GeolocationUxInputModeSelectorPoint", resourceCulture);
            }
        }
        
        internal static string GeolocationUxLatitudeInputInst {
            get {
                return ResourceManager.GetString("GeolocationUxLatitudeInputInst", resourceCulture);
            }
        }
        
        internal static string GeolocationUxLongitudeInputInst {
            get {
                return ResourceManager.GetString("GeolocationUxLongitudeInputInst", resourceCulture);
            }
        }
        
        internal static System.Drawing.Icon GetDocumentSignatures {
            get {
                object obj = ResourceManager.GetObject("GetDocumentSignatures", resourceCulture);
                return ((System.Drawing.Icon)(obj));
            }
        }
        
        internal static string GetDocumentSignatures_Desc {
            get {
                return ResourceManager.GetString("GetDocumentSignatures_Desc", resourceCulture);
            }
        }
        
        internal static string GetDocumentSignatures_FilterFlags {
            get {
                return ResourceManager.GetString("GetDocumentSignatures_FilterFlags", resourceCulture);
            }
        }
        
        internal static string GetDocumentSignatures_Name {
            get {
                return ResourceManager.GetString("GetDocumentSignatures_Name", resourceCulture);
            }
        }
        
        internal static string GetDocumentSignatures_SignedDocument {
            get {
                return ResourceManager.GetString("GetDocumentSignatures_SignedDocument", resourceCulture);
            }
        }
        
        internal static string GetDocumentSignatures_VerifyFlags {
            get {
                return ResourceManager.GetString("GetDocumentSignatures_VerifyFlags", resourceCulture);
            }
        }
        
        internal static string GroupToken {
            get {
                return ResourceManager.GetString("GroupToken", resourceCulture);
            }
        }
        
        internal static string HideDocumentProperties {
            get {
                return ResourceManager.GetString("HideDocumentProperties", resourceCulture);
            }
        }
        
        internal static System.Drawing.Icon HighPriority {
            get {
                object obj = ResourceManager.GetObject("HighPriority", resourceCulture);
                return ((System.Drawing.Icon)(obj));
            }
        }
        
        internal static string Horizontal_Position_Center {
            get {
                return ResourceManager.GetString("Horizontal_Position_Center", resourceCulture);
            }
        }
        
        internal static string Horizontal_Position_Left {
            get {
                return ResourceManager.GetString("Horizontal_Position_Left", resourceCulture);
            }
        }
        
        internal static string Horizontal_Position_Right {
            get {
                return ResourceManager.GetString("Horizontal_Position_Right", resourceCulture);
            }
        }
        
        internal static string Hours {
            get {
                return ResourceManager.GetString("Hours", resourceCulture);
            }
        }
        
        internal static string Html_AddListFieldValues {
            get {
                return ResourceManager.GetString("Html_AddListFieldValues", resourceCulture);
            }
        }
        
        internal static string Html_AddStamp {
            get {
                return ResourceManager.GetString("Html_AddStamp", resourceCulture);
            }
        }
        
        internal static string Html_AddStickyNote {
            get {
                return ResourceManager.GetString("Html_AddStickyNote", resourceCulture);
            }
        }
        
        internal static string Html_AddTextbox {
            get {
                return ResourceManager.GetString("Html_AddTextbox", resourceCulture);
            }
        }
        
        internal static string Html_Arithmetic {
            get {
                return ResourceManager.GetString("Html_Arithmetic", resourceCulture);
            }
        }
        
        internal static string Html_AssignRights {
            get {
                return ResourceManager.GetString("Html_AssignRights", resourceCulture);
            }
        }
        
        internal static string Html_AssignTags {
            get {
                return ResourceManager.GetString("Html_AssignTags", resourceCulture);
            }
        }
        
        internal static string Html_AssignTemplate {
            get {
                return ResourceManager.GetString("Html_AssignTemplate", resourceCulture);
            }
        }
        
        internal static string Html_AssociateEntry {
            get {
                return ResourceManager.GetString("Html_AssociateEntry", resourceCulture);
            }
        }
        
        internal static string Html_ChangeStartingEntry {
            get {
                return ResourceManager.GetString("Html_ChangeStartingEntry", resourceCulture);
            }
        }
        
        internal static string Html_ConditionalParallel {
            get {
                return ResourceManager.GetString("Html_ConditionalParallel", resourceCulture);
            }
        }
        
        internal static string Html_ConditionalParallelBranch {
            get {
                return ResourceManager.GetString("Html_ConditionalParallelBranch", resourceCulture);
            }
        }
    }
}

/*
 * Exposes the report generation options of one financial analysis as bindable properties for a
 * dialog. Most properties pass straight through to a CtxFinAnalysis that the constructor builds
 * around the analysis, and each raises a change notification under its own name. The exception is
 * the choice between the break-even point and the recovery or loss of solvency factor.
 * UseBreakEven and UseFactorOfRecoveryOrLossSolvency are two views of one stored flag. That flag
 * is read from the per-analysis context or from the shared settings, depending on
 * IsGlobalReplaceBreakevenOnFactorOfRecoveryOrLossSolvency, and writes also go through the
 * settings facade when global mode is on.
 */
using System;
using GALRIRIX.ReportGeneration.Domain;
using GALRIRIX.UIBase;
using GALRIRIX.BLL;
using GALRIRIX.ZALTARIX.Reports;

namespace GALRIRIX.ZALTARIX.UI
{
	/// <summary>
	/// State for general report generation
	/// </summary>
	public class SGenerationOptions : SDialog<CFinAnalysis>
	{

		/// <summary>
		/// Created once in the constructor after the null check; every option property below reads
		/// and writes it.
		/// </summary>
		CtxFinAnalysis _CtxFinAnalysis;

		/// <summary>
		/// Each read returns a new array, so changing one array doesn't change what the next read
		/// returns.
		/// </summary>
		public static TypeTable[] TypesTable
		{ get { return new TypeTable[] { TypeTable.Simplified, TypeTable.Detailed }; } }

		public static TableOrientation[] TableOrientations
		{ get { return new TableOrientation[] { TableOrientation.Vertical, TableOrientation.Horizontal }; } }

		public static TableTextOrientation[] TableTextOrientations
		{ get { return new TableTextOrientation[] { TableTextOrientation.Horizontal, TableTextOrientation.Vertical, TableTextOrientation.Auto }; } }

		/// <summary>
		/// Field initializers run before the constructor body, so the settings are fetched once per
		/// dialog, even when the constructor then throws.
		/// </summary>
		CSettings settings = Home.Instance.SettingsFacade.GetSettings();

		public SGenerationOptions(CFinAnalysis finAnalysis)
			: base()
		{
			ObjectForEdit = finAnalysis;

			// A null analysis is refused here, before the context is built from it.
			if (ObjectForEdit == null)
			{
				throw new ArgumentNullException("finAnalysis");
			}

			_CtxFinAnalysis = new CtxFinAnalysis(ObjectForEdit);
		}


		/// <summary>
		/// Текст в заглавии таблицы коэффициентов
		/// </summary>
		public TableTextOrientation TableTextOrientation_Indicators
		{
			get { return _CtxFinAnalysis.TableTextOrientation_Indicators; }
			set { _CtxFinAnalysis.TableTextOrientation_Indicators = value; OnPropertyChanged("TableTextOrientation_Indicators"); }
		}

		public short MaxCountPeriodsHorizontal_Indicators
		{
			get { return _CtxFinAnalysis.MaxCountPeriodsHorizontal_Indicators; }
			set { _CtxFinAnalysis.MaxCountPeriodsHorizontal_Indicators = value; OnPropertyChanged("MaxCountPeriodsHorizontal_Indicators"); }
		}

		public bool TurnHeaderText_Indicators
		{
			get { return _CtxFinAnalysis.TurnHeaderText_Indicators; }
			set { _CtxFinAnalysis.TurnHeaderText_Indicators = value; OnPropertyChanged("TurnHeaderText_Indicators"); }
		}

		/// <summary>
		/// Ориентация размещения
		/// </summary>
		public TableOrientation TableOrientation_Indicators
		{
			get { return _CtxFinAnalysis.TableOrientation_Indicators; }
			set { _CtxFinAnalysis.TableOrientation_Indicators = value; OnPropertyChanged("TableOrientation_Indicators"); }
		}

		public TypeTable TypeTable_Balance
		{
			get { return _CtxFinAnalysis.TypeTable_Balance; }
			set { _CtxFinAnalysis.TypeTable_Balance = value; OnPropertyChanged("TypeTable_Balance"); }
		}

		public TableTextOrientation TableTextOrientation_Balance
		{
			get { return _CtxFinAnalysis.TableTextOrientation_Balance; }
			set { _CtxFinAnalysis.TableTextOrientation_Balance = value; OnPropertyChanged("TableTextOrientation_Balance"); }
		}

		public short MaxCountPeriodsHorizontal_Balance
		{
			get { return _CtxFinAnalysis.MaxCountPeriodsHorizontal_Balance; }
			set { _CtxFinAnalysis.MaxCountPeriodsHorizontal_Balance = value; OnPropertyChanged("MaxCountPeriodsHorizontal_Balance"); }
		}

		public bool TurnHeaderText_Balance
		{
			get { return _CtxFinAnalysis.TurnHeaderText_Balance; }
			set { _CtxFinAnalysis.TurnHeaderText_Balance = value; OnPropertyChanged("TurnHeaderText_Balance"); }
		}

		/// <summary>
		/// Показать ли колонку с отклонением между текущим и предыдущим периодами
		/// </summary>
		public bool ShowColumnWithDeflectionBetweenPeriods
		{
			get { return _CtxFinAnalysis.ShowColumnWithDeflectionBetweenPeriods; }
			set { _CtxFinAnalysis.ShowColumnWithDeflectionBetweenPeriods = value; OnPropertyChanged("ShowColumnWithDeflectionBetweenPeriods"); }
		}

		/// <summary>
		/// Использовать "Коэффициент восстановления/утраты платежеспособности"
		/// </summary>
		public bool UseFactorOfRecoveryOrLossSolvency
		{
			get
			{
				// In global mode the shared setting wins over the analysis's own flag. For
				// example, with global mode on, the setting true and the context false, this reads
				// true.
				return IsGlobalReplaceBreakevenOnFactorOfRecoveryOrLossSolvency
					? settings.ReplaceBreakevenOnFactorOfRecoveryOrLossSolvency
					: _CtxFinAnalysis.ReplaceBreakevenOnFactorOfRecoveryOrLossSolvency;
			}
			set
			{
				// The context is written in both modes, so the analysis keeps its own choice,
				// which is what reads return once global mode is off.
				_CtxFinAnalysis.ReplaceBreakevenOnFactorOfRecoveryOrLossSolvency = value;

				if (IsGlobalReplaceBreakevenOnFactorOfRecoveryOrLossSolvency)
				{
					Home.Instance.SettingsFacade.SetGlobalReplaceBreakevenOnFactorOfRecoveryOrLossSolvency(settings, true, value);
				}

				// Both Use properties derive from the same flag, so a change to either must
				// refresh both.
				OnPropertyChanged("UseBreakEven", "UseFactorOfRecoveryOrLossSolvency", "IsGlobalReplaceBreakevenOnFactorOfRecoveryOrLossSolvency");
			}
		}

		/// <summary>
		/// Использовать "Точка безубыточности"
		/// </summary>
		public bool UseBreakEven
		{
			get
			{
				return IsGlobalReplaceBreakevenOnFactorOfRecoveryOrLossSolvency
					? !settings.ReplaceBreakevenOnFactorOfRecoveryOrLossSolvency
					: !_CtxFinAnalysis.ReplaceBreakevenOnFactorOfRecoveryOrLossSolvency;
			}
			set
			{
				// Stored negated, because choosing break-even means not replacing it. In local
				// mode, setting true here stores false, and UseFactorOfRecoveryOrLossSolvency then
				// reads false.
				_CtxFinAnalysis.ReplaceBreakevenOnFactorOfRecoveryOrLossSolvency = !value;

				if (IsGlobalReplaceBreakevenOnFactorOfRecoveryOrLossSolvency)
				{
					Home.Instance.SettingsFacade.SetGlobalReplaceBreakevenOnFactorOfRecoveryOrLossSolvency(settings, true, !value);
				}

				OnPropertyChanged("UseBreakEven", "UseFactorOfRecoveryOrLossSolvency", "IsGlobalReplaceBreakevenOnFactorOfRecoveryOrLossSolvency");
			}
		}

		/// <summary>
		/// Использовать общий параметр для всех финанализов
		/// </summary>
		public bool IsGlobalReplaceBreakevenOnFactorOfRecoveryOrLossSolvency
		{
			get
			{
				return settings.IsGlobalReplaceBreakevenOnFactorOfRecoveryOrLossSolvency;
			}
			set
			{
				// Passes the new mode together with this analysis's current flag, the same flag
				// value the Use setters send when they write the shared setting.
				Home.Instance.SettingsFacade.SetGlobalReplaceBreakevenOnFactorOfRecoveryOrLossSolvency(
					settings,
					value,
					_CtxFinAnalysis.ReplaceBreakevenOnFactorOfRecoveryOrLossSolvency);

				OnPropertyChanged("IsGlobalReplaceBreakevenOnFactorOfRecoveryOrLossSolvency");
			}
		}
	}
}

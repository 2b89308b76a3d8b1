/*
 * Computes one cell value, the selection size for the account whose id is the cell's RowId. It
 * uses a SelectionCalculator made by the injected builder, and CalcCellValue returns this method
 * for the name "CalculateSelectionSize".
 */
using System.Collections.Generic;
using System.Web;
using Torbeto.Domain;
using Torbeto.Repository.MsSql;
using LantaVio;
using Torbeto.Domain.SgnDstValuation;


public class SlcCalculationCells : IFieldRefresh
{
    Dictionary<string, CalcCellValue> listValueFunctions;
    ISelectionCalculatorBuilder _ISelectionCalculatorBuilder;

    public SlcCalculationCells(ISelectionCalculatorBuilder selectionCalculatorBuilder )
	{
       
        listValueFunctions = new Dictionary<string, CalcCellValue>
        {
            {"CalculateSelectionSize", CalculateSelectionSize}
        };

        _ISelectionCalculatorBuilder = selectionCalculatorBuilder;

    }

    public string CalculateSelectionSize(CellAttributes cellAttributes)
    {
        Account account = Repositories.AccountRepository.Find(cellAttributes.RowId);
        // Accumulative accounts show "-" without any calculation.
        if (account.Accumulative)
        {
            return "-";
        }
        string sizeText;
        // The builder receives repositories of this UnitOfWork, so Calculate must run before the
        // block disposes it.
        using (var UnitOfWork = new UnitOfWork())
        {
            List<SgnDstEvaluationView> sgnDstEvaluations = new List<SgnDstEvaluationView>();
            if (account.SgnDstEvaluationId != null)
            {
                // Without a SgnDstEvaluationId, the calculator gets an empty list.
                sgnDstEvaluations = UnitOfWork.SgnDstEvaluations.GetSgnDstEvaluations(new int[] { (int)account.SgnDstEvaluationId }, true);
            }
            SelectionCalculator selectionCalculator = _ISelectionCalculatorBuilder.Create(
                account,
                sgnDstEvaluations,
                UnitOfWork.SgnLvlGroups,
                UnitOfWork.QstQuestions,
                UnitOfWork.QstDocuments
                );
            selectionCalculator.Calculate();
            // SelectionSize is rounded to zero decimals and cast to int? before ToNumber formats
            // it, with "-" as its second argument.
            sizeText = FormatStrings.ToNumber((int?)FormatStrings.RndAmount(selectionCalculator.SelectionSize, 0), "-");

        }

        return sizeText;
    }

    public CalcCellValue CalcCellValue(CellAttributes attributes)
    {
        return listValueFunctions[attributes.CallFunction];
    }

}

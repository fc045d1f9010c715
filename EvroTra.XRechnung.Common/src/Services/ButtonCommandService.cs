/*
 * Checks a single-record invoice request against a chosen format, using the current view's record
 * and table. When every check passes, it stores the format's setting and the record id on the
 * instance. Setting is overwritten by each successful call, while Ids keeps adding ids across
 * calls.
 */
using Cobra.Common.Database.Interfaces;
using EvroTra.XRechnung.Common.Handler;
using EvroTra.XRechnung.Common.Model;
using System;
using System.Collections.Generic;
using System.Linq;

namespace EvroTra.XRechnung.Common.Services;

public class ButtonCommandService
{
    public XRechnung_Setting Setting = null;
    public List<int> Ids = new();

    /// <summary>
    /// The format is looked up by id in the list returned by GetFormate(""), and its setting is
    /// loaded only when that lookup succeeds. The setting's InvoiceTable must equal the view's
    /// table logical name. The CreateService checks then run in the order shown and stop at the
    /// first false. Setting and Ids change only if HaveDocument, the last check, returns true for
    /// this id.
    /// </summary>
    public void Einzelrechnung(ICurrentViewData cv, string formatId)
    {
        int id = Convert.ToInt32(cv.CurrentId);
        string table = cv?.DataSourceTable.LogicalName;
        string displayName = cv?.DataSourceTable.DisplayName;

        SqlService sqlService = new SqlService();
        List<ComboBoxItem> formates = sqlService.GetFormate("");
        ComboBoxItem? format = formates.FirstOrDefault(f => f.Value == formatId);

        if (format != null)
        {
            XRechnung_Setting setting = sqlService.GetSetting(formatId);

            // Compares the logical names with case-sensitive string equality. A mismatch shows a
            // warning naming the table's display name and the format.
            if (setting.InvoiceTable == table)
            {
                CreateService create = new CreateService();

                if (create.IsSettingValid(setting))
                {
                    if (create.CheckAdditionalFields(setting))
                    {
                        if (create.TemplateExists(setting))
                        {
                            if (create.IsDmsActive(setting))
                            {
                                if (create.CheckIsoFormat())
                                {
                                    if (create.CheckFilter(setting, id))
                                    {
                                        if (create.HaveDocument(setting, id))
                                        {
                                            Setting = setting;
                                            Ids.Add(id);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            else
            {
                MessageBoxHandler.Warning($"Die Tabelle '{displayName}' passt nicht zu diesem Format '{setting.Name}'.", "E-Rechnung");
            }
        }
        else
        {
            MessageBoxHandler.Warning("Das gewünschte Format konnte nicht gefunden werden.", "E-Rechnung");
        }
    }
}

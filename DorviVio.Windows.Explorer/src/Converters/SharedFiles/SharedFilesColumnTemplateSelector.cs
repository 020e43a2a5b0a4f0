/*
 * Two template selectors that pick the cell template for a share recipient from a settable array
 * of TemplateInfo entries keyed by OptionType. One chooses between group and user email templates;
 * the other chooses between group name, user-in-group name and plain name templates.
 */
using DorviVio.Windows.Explorer.ViewModel.CreateShare;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace DorviVio.Windows.Explorer.Converters.SharedFiles;

public class EmailColumnTemplateSelector : DataTemplateSelector
{
    public TemplateInfo[] Templates { get; set; }

    public override DataTemplate SelectTemplate(object item, DependencyObject container)
    {
        DataTemplate dataTemplate = null;
        // Items that are not ShareRecipientItem get no template.
        if (!(item is ShareRecipientItem user))
        {
            return null;
        }

        if (user.User?.IsGroup == true)
        {
            // Takes the first entry with a matching OptionType, or null if none matches; a null
            // Templates array throws in ToList. A null User takes the user branch, since
            // User?.IsGroup == true is then false.
            dataTemplate = Templates.ToList()
                .Find(t => t.OptionType == OptionType.EmailGroupColumnDataTemplate)?.Template;
        }
        else
        {
            dataTemplate = Templates.ToList()
                .Find(t => t.OptionType == OptionType.EmailUserColumnDataTemplate)?.Template;
        }

        return dataTemplate;
    }
}

public class UserNameColumnTemplateSelector : DataTemplateSelector
{
    public TemplateInfo[] Templates { get; set; }

    public override DataTemplate SelectTemplate(object item, DependencyObject container)
    {
        DataTemplate dataTemplate = null;
        if (!(item is ShareRecipientItem user))
        {
            return null;
        }

        if (user.User?.IsGroup == true)
        {
            dataTemplate = Templates.ToList()
                .Find(t => t.OptionType == OptionType.GroupNameColumnDataTemplate)?.Template;
        }
        else if (user.User?.GroupId != null || user.User?.UserId <= UserItem.USER_FOR_GROUP)
        {
            dataTemplate = Templates.ToList()
                .Find(t => t.OptionType == OptionType.UserGroupNameColumnDataTemplate)?.Template;
        }
        else
        {
            dataTemplate = Templates.ToList()
                .Find(t => t.OptionType == OptionType.NameColumnDataTemplate)?.Template;
        }

        return dataTemplate;
    }
}

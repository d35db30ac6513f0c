/*
 * Sample MVVM trio. PersonModel holds an id, a name and friends, and PersonService changes the
 * name and raises a model change. PersonVM binds Id, Name and the Friends list, and exposes
 * ChangeName as a string action.
 */
using Framework.Common.Mvvm;
using Framework.Mvvm;

namespace Tests
{
    public class PersonModel : ObservableModel
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public PersonModel[] Friends { get; set; }
    }
    
    public class PersonService : ModelService<PersonModel>
    {
        public void ChangeName(string name)
        {
            Model.Name = name;
            Model.RaiseChange();
        }
    }

    public class PersonVM : ViewModelService<PersonModel, PersonService>
    {
        protected override void SetObservables()
        {
            Set("Id", M?.Id);
            Set("Name", M?.Name);
            
            SetList("Friends", M?.Friends, false);
        }

        protected override void OnServiceInitialized()
        {
            SetAction<string>("ChangeName", (s) => S.ChangeName(s));
        }
    }
}

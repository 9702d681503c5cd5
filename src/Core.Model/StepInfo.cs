namespace Core.Model
{
    /// <summary>
    /// A progress report: the step, its percent, the step inside it, and the step's own detail.
    /// </summary>
    public class StepInfo<T>
    {
        public T Name { get; set; }
        public double Percent { get; set; }
        public StepInfo<T> Child { get; set; }
        public object Info { get; set; }

        public TInfo To<TInfo>()
        {
            return (TInfo) Info;
        }

        public override string ToString()
        {
            return $"{Name} {Percent}%" + (Child == null ? "" : $" > {Child}");
        }
    }

    /// <summary>
    /// The detail of a translation step: which part of a split file is being translated, from 0.
    /// </summary>
    public class CS_TranslateStep
    {
        public int Index { get; set; }
    }
}

#!/usr/bin/env python3
"""Writes the entity classes, the model files and db/schema.sql from db/model.txt.

model.txt holds one block per entity: a line "Entity SetName", then one indented line per member:
"Name type" (int, int?, long?, string, bool, bool?, DateTime?, decimal?, ...), "Name >Entity[:FK]"
(a reference, its foreign key on this entity, Name + "ID" by default) or "Name *Entity[:FK]" (a
collection, the foreign key on the other entity, that entity's reference key or this entity's name
+ "ID" by default). A type ending in "!" is kept out of the model (a member of the class only).
A header "Entity SetName view" makes the entity a view: db/views/SetName.sql holds its SELECT, written into
db/schema.sql as a view instead of a table.
A header flag "unique:Column" makes Column unique in the table: a row inserted with a value that is
already there replaces the row that holds it.
Run: python3 db/model.py
"""
import os, re
from xml.sax.saxutils import escape

root = os.path.dirname(os.path.dirname(os.path.abspath(__file__)))
ents, order = {}, []
cur = None
for line in open(os.path.join(root, 'db', 'model.txt')):
    if not line.strip() or line.startswith('#'):
        continue
    if not line[0].isspace():
        name, set_name, *flags = line.split()
        cur = ents[name] = {'set': set_name, 'members': [], 'view': 'view' in flags, 'flags': flags}
        order.append(name)
    else:
        m, t = line.split()
        cur['members'].append([m, t])

EDM = {'int': 'Int32', 'long': 'Int64', 'string': 'String', 'bool': 'Boolean', 'DateTime': 'DateTime',
       'decimal': 'Decimal', 'double': 'Double', 'byte[]': 'Binary', 'Guid': 'Guid'}
STORE = {'int': 'int', 'long': 'integer', 'string': 'nvarchar', 'bool': 'bit', 'DateTime': 'datetime',
         'decimal': 'decimal', 'double': 'float', 'byte[]': 'blob', 'Guid': 'uniqueidentifier'}
SQL = {'int': 'INT', 'long': 'BIGINT', 'string': 'NVARCHAR', 'bool': 'BIT', 'DateTime': 'DATETIME',
       'decimal': 'DECIMAL(18,2)', 'double': 'FLOAT', 'byte[]': 'BLOB', 'Guid': 'UNIQUEIDENTIFIER'}

def scalars(e):
    return [(m, t) for m, t in ents[e]['members'] if t[0] not in '>*']

def member(e, name):
    return next((t for m, t in ents[e]['members'] if m == name), None)

# Associations: (principal, dependent, fk, principal nav, dependent nav)
assocs = []
for d in order:
    for m, t in ents[d]['members']:
        if t[0] == '>':
            p, _, fk = t[1:].partition(':')
            assocs.append([p, d, fk or m + 'ID', None, m])
for p in order:
    for m, t in ents[p]['members']:
        if t[0] == '*':
            d, _, fk = t[1:].partition(':')
            refs = [a for a in assocs if a[0] == p and a[1] == d and a[3] is None and (not fk or a[2] == fk)]
            if refs:
                refs[0][3] = m
            else:
                assocs.append([p, d, fk or p + 'ID', m, None])
for p, d, fk, pn, dn in assocs:
    if member(d, fk) is None:
        ents[d]['members'].append([fk, 'int?'])

for e in order:
    names = [m.lower() for m, t in ents[e]['members']]
    assert len(names) == len(set(names)), 'duplicate member in ' + e

def assoc_name(a):
    return 'FK_%s_%s_%s' % (a[1], a[0], a[2])

def roles(a):
    return (a[0], a[1] + '1' if a[0] == a[1] else a[1])

# C# classes
cs = ['// Self-tracking entities of the CallBizEntities model. Written by db/model.py from db/model.txt.',
      'using System;', 'using System.Runtime.Serialization;', '', 'namespace CallBizDTO', '{']
for e in order:
    cs += ['    [DataContract(IsReference = true)]',
           '    public partial class %s : IObjectWithChangeTracker' % e, '    {']
    for m, t in ents[e]['members']:
        field = '_' + m[0].lower() + m[1:]
        t = t.rstrip('!')
        if t[0] == '*':
            ct = 'TrackableCollection<%s>' % t[1:].partition(':')[0]
            # Fix-up: an item added to the collection gets this entity as its reference.
            inverse = next((a[4] for a in assocs if a[0] == e and a[3] == m and a[4]), None)
            fixup = ' if (value != null) { value.Fixup = item => item.%s = this; }' % inverse if inverse else ''
            cs += ['        [DataMember]',
                   '        public %s %s { get { return %s ?? (%s = new %s()); } set { %s = value;%s } }' % (ct, m, field, m, ct, field, fixup),
                   '        private %s %s;' % (ct, field)]
        elif t[0] == '>':
            target = t[1:].partition(':')[0]
            inverse = next((a[3] for a in assocs if a[1] == e and a[4] == m), None)
            if inverse:
                # Fix-up: a reference that is set puts this entity into the other end's collection.
                cs += ['        [DataMember]',
                       '        public %s %s' % (target, m), '        {', '            get { return %s; }' % field,
                       '            set',
                       '            {',
                       '                if (!ReferenceEquals(%s, value))' % field,
                       '                {',
                       '                    if (%s != null) { %s.%s.Remove(this); }' % (field, field, inverse),
                       '                    %s = value;' % field,
                       '                    if (value != null) { value.%s.Add(this); }' % inverse,
                       '                }',
                       '            }',
                       '        }',
                       '        private %s %s;' % (target, field)]
            else:
                cs += ['        [DataMember]', '        public %s %s { get; set; }' % (target, m)]
        else:
            cs += ['        [DataMember]',
                   '        public %s %s { get { return %s; } set { this.SetValue(ref %s, value); } }' % (t, m, field, field),
                   '        private %s %s;' % (t, field)]
    cs += ['',
           '        [DataMember]',
           '        public ObjectChangeTracker ChangeTracker { get { return _changeTracker ?? (_changeTracker = new ObjectChangeTracker()); } set { _changeTracker = value; } }',
           '        private ObjectChangeTracker _changeTracker;',
           '',
           '        [OnDeserialized]',
           '        public void OnDeserializedMethod(StreamingContext context) { ChangeTracker.ChangeTrackingEnabled = true; }',
           '    }', '']
cs[-1:] = ['}', '']
open(os.path.join(root, 'src', 'CallBizDTO', 'Model1.cs'), 'w').write('\n'.join(cs))

def base(t):
    return t.rstrip('!?')

def facets(t):
    return ' Precision="18" Scale="2"' if base(t) == 'decimal' else ''

def assoc_xml(a, ns):
    r = roles(a)
    optional = member(a[1], a[2]).endswith('?')
    return ['  <Association Name="%s">' % assoc_name(a),
            '    <End Role="%s" Type="%s.%s" Multiplicity="%s" />' % (r[0], ns, a[0], '0..1' if optional else '1'),
            '    <End Role="%s" Type="%s.%s" Multiplicity="*" />' % (r[1], ns, a[1]),
            '    <ReferentialConstraint><Principal Role="%s"><PropertyRef Name="ID" /></Principal><Dependent Role="%s"><PropertyRef Name="%s" /></Dependent></ReferentialConstraint>' % (r[0], r[1], a[2]),
            '  </Association>']

def schema(head, container, ns, set_attributes, types, ident, navigation):
    """The conceptual (CSDL) or the store (SSDL) schema."""
    x = ['<?xml version="1.0" encoding="utf-8"?>', head, '  <EntityContainer Name="%s">' % container]
    x += ['    <EntitySet Name="%s" EntityType="%s.%s"%s />' % (ents[e]['set'], ns, e, set_attributes(e)) for e in order]
    for a in assocs:
        r = roles(a)
        x += ['    <AssociationSet Name="%s" Association="%s.%s"><End Role="%s" EntitySet="%s" /><End Role="%s" EntitySet="%s" /></AssociationSet>'
              % (assoc_name(a), ns, assoc_name(a), r[0], ents[a[0]]['set'], r[1], ents[a[1]]['set'])]
    x += ['  </EntityContainer>']
    for e in order:
        x += ['  <EntityType Name="%s">' % e, '    <Key><PropertyRef Name="ID" /></Key>']
        for m, t in scalars(e):
            if not t.endswith('!'):
                x += ['    <Property Name="%s" Type="%s" Nullable="%s"%s%s />' % (m, types[base(t)], 'true' if t.endswith('?') or t == 'string' else 'false', facets(t), ident if m == 'ID' else '')]
        for a in assocs if navigation else []:
            r = roles(a)
            if a[0] == e and a[3]:
                x += ['    <NavigationProperty Name="%s" Relationship="%s.%s" FromRole="%s" ToRole="%s" />' % (a[3], ns, assoc_name(a), r[0], r[1])]
            if a[1] == e and a[4]:
                x += ['    <NavigationProperty Name="%s" Relationship="%s.%s" FromRole="%s" ToRole="%s" />' % (a[4], ns, assoc_name(a), r[1], r[0])]
        x += ['  </EntityType>']
    for a in assocs:
        x += assoc_xml(a, ns)
    return '\n'.join(x + ['</Schema>', ''])

open(os.path.join(root, 'src', 'CallBizDTO', 'Model1.csdl'), 'w').write(schema(
    '<Schema Namespace="CallBizModel" Alias="Self" xmlns="http://schemas.microsoft.com/ado/2009/11/edm" xmlns:annotation="http://schemas.microsoft.com/ado/2009/02/edm/annotation">',
    'CallBizEntities', 'CallBizModel', lambda e: '', EDM, ' annotation:StoreGeneratedPattern="Identity"', True))
open(os.path.join(root, 'src', 'CallBizDTO', 'Model1.ssdl'), 'w').write(schema(
    '<Schema Namespace="CallBizModel.Store" Alias="Self" Provider="System.Data.SQLite.EF6" ProviderManifestToken="data source=:memory:" xmlns="http://schemas.microsoft.com/ado/2009/11/edm/ssdl" xmlns:store="http://schemas.microsoft.com/ado/2007/12/edm/EntityStoreSchemaGenerator">',
    'CallBizModelStoreContainer', 'CallBizModel.Store',
    lambda e: ' store:Type="%s" Table="%s"' % ('Views' if ents[e]['view'] else 'Tables', ents[e]['set']), STORE, ' StoreGeneratedPattern="Identity"', False))

# MSL
x = ['<?xml version="1.0" encoding="utf-8"?>',
     '<Mapping Space="C-S" xmlns="http://schemas.microsoft.com/ado/2009/11/mapping/cs">',
     '  <EntityContainerMapping StorageEntityContainer="CallBizModelStoreContainer" CdmEntityContainer="CallBizEntities">']
for e in order:
    x += ['    <EntitySetMapping Name="%s"><EntityTypeMapping TypeName="CallBizModel.%s"><MappingFragment StoreEntitySet="%s">' % (ents[e]['set'], e, ents[e]['set'])]
    x += ['      <ScalarProperty Name="%s" ColumnName="%s" />' % (m, m) for m, t in scalars(e) if not t.endswith('!')]
    x += ['    </MappingFragment></EntityTypeMapping></EntitySetMapping>']
x += ['  </EntityContainerMapping>', '</Mapping>', '']
open(os.path.join(root, 'src', 'CallBizDTO', 'Model1.msl'), 'w').write('\n'.join(x))

# Tables
x = ['-- Tables of the entity model. Written by db/model.py from db/model.txt.', '']
for e in [e for e in order if not ents[e]['view']]:
    cols = ['    ID INTEGER PRIMARY KEY AUTOINCREMENT']
    cols += ['    "%s" %s%s' % (m, SQL[base(t)], '' if t.endswith('?') or t == 'string' else
             ' NOT NULL DEFAULT ' + ('CURRENT_TIMESTAMP' if base(t) == 'DateTime' else '0'))
             for m, t in scalars(e) if m != 'ID' and not t.endswith('!')]
    cols += ['    UNIQUE ("%s") ON CONFLICT REPLACE' % f[len('unique:'):] for f in ents[e]['flags'] if f.startswith('unique:')]
    cols += ['    FOREIGN KEY ("%s") REFERENCES "%s"(ID)' % (a[2], ents[a[0]]['set']) for a in assocs if a[1] == e]
    x += ['CREATE TABLE "%s" (' % ents[e]['set'], ',\n'.join(cols), ');', '']
for e in [e for e in order if ents[e]['view']]:
    select = open(os.path.join(root, 'db', 'views', ents[e]['set'] + '.sql')).read().strip().rstrip(';')
    x += ['CREATE VIEW "%s" AS' % ents[e]['set'], select + ';', '']
open(os.path.join(root, 'db', 'schema.sql'), 'w').write('\n'.join(x))
